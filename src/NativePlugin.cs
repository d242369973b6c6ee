using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.InteropServices;



public class NativePlugin
{
#if UNITY_IOS && !UNITY_EDITOR
    [DllImport("__Internal")]
    public static extern IntPtr _iosGetTempDirectory();
    [DllImport("__Internal")]
    public static extern void _iosSaveScreenshotToPhotoAlbum();
    
    [DllImport("__Internal")]
    public static extern int _iosTakeScreenshot(IntPtr frame);
    
    
    [DllImport("__Internal")]
    public static extern IntPtr _iosGetLanguage();
    
    [DllImport("__Internal")]
    public static extern IntPtr _iosGetLocale();
    
    [DllImport("__Internal")]
    public static extern IntPtr _iosGetVersion();

    [DllImport("__Internal")]
    public static extern IntPtr _iosGetModel();

    [DllImport("__Internal")]
    public static extern IntPtr _iosGetBundleID();
    
    [DllImport("__Internal")]
    public static extern IntPtr _iosGetBundleVersion();
    
    [DllImport("__Internal")]
    public static extern IntPtr _iosGetBundleBuildVersion();
    
    [DllImport("__Internal")]
    public static extern IntPtr _iosGetOpenUDID();
    
    [DllImport("__Internal")]
    public static extern IntPtr _iosGetAdvertisingID();
    
    [DllImport("__Internal")]
    public static extern IntPtr _iosGetCountry();
    
    [DllImport("__Internal")]
    public static extern void _iosSendToReviewApp(IntPtr appid);
    
    [DllImport("__Internal")]
    public static extern void _iosSendToUpdateApp(IntPtr appid);
    
    [DllImport("__Internal")]
    public static extern IntPtr _iosGetLog();
    
    [DllImport("__Internal")]
    public static extern int _iosIsMusicPlaying();
    
    [DllImport("__Internal")]
    public static extern void _iosSetBadgeNumber(int n);
    
    [DllImport("__Internal")]
    public static extern void _iosExcludeFromBackup(IntPtr path);
#else
    public static IntPtr _iosGetTempDirectory() { return IntPtr.Zero; }
    public static void _iosSaveScreenshotToPhotoAlbum() { }
    public static int _iosTakeScreenshot(IntPtr frame) { return 0; }
    public static IntPtr _iosGetLanguage() { return IntPtr.Zero; }
    public static IntPtr _iosGetLocale() { return IntPtr.Zero; }
    public static IntPtr _iosGetVersion() { return IntPtr.Zero; }
    public static IntPtr _iosGetModel() { return IntPtr.Zero; }
    public static IntPtr _iosGetBundleID() { return IntPtr.Zero; }
    public static IntPtr _iosGetBundleVersion() { return IntPtr.Zero; }
    public static IntPtr _iosGetBundleBuildVersion() { return IntPtr.Zero; }
    public static IntPtr _iosGetOpenUDID() { return IntPtr.Zero; }
    public static IntPtr _iosGetAdvertisingID() { return IntPtr.Zero; }
    public static IntPtr _iosGetCountry() { return IntPtr.Zero; }
    public static void _iosSendToReviewApp(IntPtr appid) { }
    public static void _iosSendToUpdateApp(IntPtr appid) { }
    public static IntPtr _iosGetLog() { return IntPtr.Zero; }
    public static int _iosIsMusicPlaying() { return 0; }
    public static void _iosSetBadgeNumber(int n) { }
    public static void _iosExcludeFromBackup(IntPtr path) { }
#endif
    
    public static bool IsShotResizedForTwitter = false;
    
    
    public static bool IsIOS()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer;
    }
    
    public static bool IsAndroid()
    {
        return Application.platform == RuntimePlatform.Android;
    }

    public static byte GetPlatformID()
    {
        switch (Application.platform)
        {
        case RuntimePlatform.IPhonePlayer: return 0;
        case RuntimePlatform.Android: return 1;
        
        case RuntimePlatform.OSXEditor:
        case RuntimePlatform.OSXPlayer: return 2;
        
        case RuntimePlatform.WindowsEditor:
        case RuntimePlatform.WindowsPlayer: return 3;
        
        default: return 4;
        }
    }
    
    public static void SaveScreenshotToPhotoAlbum()
    {
        if(IsIOS())
        {
            _iosSaveScreenshotToPhotoAlbum();
        }
        else
        {
            AndroidJavaClass environmentClass = new AndroidJavaClass("android.os.Environment");
            AndroidJavaObject picturesDir = environmentClass.CallStatic<AndroidJavaObject>("getExternalStoragePublicDirectory", environmentClass.GetStatic<string>("DIRECTORY_PICTURES"));
            string path = picturesDir.Call<string>("getAbsolutePath") + "/StarbornWanderers";
            System.IO.Directory.CreateDirectory(path);
            path += "/shot_" + DateTime.Now.Ticks + ".png";
            Debug.Log("path: "+path);
            File.WriteAllBytes(path, File.ReadAllBytes(GetTempDirectory() + "screenshot.png"));
            
            {
                AndroidJavaObject file = new AndroidJavaObject("java.io.File", path);
                AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
                AndroidJavaObject uri = uriClass.CallStatic<AndroidJavaObject>("fromFile", file);
                
                AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
                AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", intentClass.GetStatic<string>("ACTION_MEDIA_SCANNER_SCAN_FILE"));
                intent.Call<AndroidJavaObject>("setData", uri);
                
                AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
                activity.Call("sendBroadcast", intent);
            }
        }
    }
    
    public static void TakeScreenshot()
    {
        IsShotResizedForTwitter = false;
        int w = Screen.width;
        int h = Screen.height;
        
        float w2 = (float)w;
        float h2 = (float)h;
        float k = w2 / 2560f;

        float aspect = w2 / h2;
        
        Debug.Log("Screen: "+w+"x"+h);
        
        Texture2D shot = new Texture2D(w, h, TextureFormat.RGB24, false);
        shot.ReadPixels(new Rect(0,0, w,h), 0,0);
        shot.Apply();
        
        byte[] file = shot.EncodeToPNG();
        UnityEngine.Object.DestroyImmediate(shot);
        GC.Collect();
        if(IsIOS())
        {
            string t1 = "ScreenFrame_Male01_ru_UD.png";
            File.WriteAllBytes(GetTempDirectory() + "screenshot.png", file);
            file = null;
            GC.Collect();
            
            IntPtr ptr1 = Marshal.StringToHGlobalAnsi(t1);
            IsShotResizedForTwitter = _iosTakeScreenshot(ptr1) == 0 ? false : true;
            Marshal.FreeHGlobal(ptr1);
        }
        else if(IsAndroid())
        {
            string t1 = string.Empty;
            string lang = GetLanguage();
            
            AndroidJavaClass bitmapClass = new AndroidJavaClass("android.graphics.Bitmap");
            AndroidJavaClass configClass = new AndroidJavaClass("android.graphics.Bitmap$Config");
            AndroidJavaObject ARGB_8888Value = configClass.CallStatic<AndroidJavaObject>("valueOf","ARGB_8888");
            AndroidJavaObject outputBitmap = bitmapClass.CallStatic<AndroidJavaObject>("createBitmap", w, h, ARGB_8888Value);
            
            float scaleAspect = w2 / 1024f;
            int tw = 1024;
            int th = Convert.ToInt32(h / scaleAspect);
            
            AndroidJavaClass bitmapFactoryClass = new AndroidJavaClass("android.graphics.BitmapFactory");
            AndroidJavaObject jbytes = bitmapFactoryClass.CallStatic<AndroidJavaObject>("decodeByteArray", file, 0, file.Length);
            Debug.Log("shot decode: " + (jbytes != null));
            file = null;
            
            AndroidJavaObject canvas = new AndroidJavaObject("android.graphics.Canvas", outputBitmap);
            AndroidJavaObject paint = new AndroidJavaObject("android.graphics.Paint");
            AndroidJavaObject paint2 = new AndroidJavaObject("android.graphics.Paint", 2);
            AndroidJavaClass porterDuffModeClass = new AndroidJavaClass("android.graphics.PorterDuff$Mode");
            AndroidJavaObject porterDuffValue = porterDuffModeClass.CallStatic<AndroidJavaObject>("valueOf", "SRC_ATOP");
            AndroidJavaObject porterDuffXfermode = new AndroidJavaObject("android.graphics.PorterDuffXfermode", porterDuffValue);
            paint.Call<AndroidJavaObject>("setXfermode", porterDuffXfermode);
            AndroidJavaObject rect = new AndroidJavaObject("android.graphics.Rect", 0, 0, w, h);
            AndroidJavaObject rect2 = new AndroidJavaObject("android.graphics.Rect", Convert.ToInt32(309d * k), Convert.ToInt32(75d * k), Convert.ToInt32(2485d * k)+1, Convert.ToInt32(h - 213f * k)+1);
            AndroidJavaObject rect3 = new AndroidJavaObject("android.graphics.Rect", 0, 0, tw, th);
            
            canvas.Call("drawRGB", 0, 0, 0);
            canvas.Call("drawBitmap", jbytes, rect, rect2, paint2);
            jbytes = null;
            
            AndroidFrame[] _frames = new AndroidFrame[] {
                new AndroidFrame() { file = "shot_top", x2 = 2560, y2 = 260 - 0 },
                new AndroidFrame() { file = "shot_logo_" + lang, y1 = 10390 + 0, x2 = 2560, y2 = 10000 },
                new AndroidFrame() { file = "shot_left", y1 = 260 - 0, x2 = 499 + 0, y2 = 10390 + 0 },
                new AndroidFrame() { file = "shot_right", x1 = 10266, y1 = 260 - 0, x2 = 2560, y2 = 10390 + 0 },
                new AndroidFrame() { file = "shot_" + t1, x2 = Convert.ToInt32(662f/(aspect) * 1.3333334), y2 = 10000 }
            };
            
            foreach(AndroidFrame f in _frames)
            {
                byte[] frame = ((TextAsset)Resources.Load("ShotFrames/" + f.file)).bytes;
                AndroidJavaObject jbytes2 = bitmapFactoryClass.CallStatic<AndroidJavaObject>("decodeByteArray", frame, 0, frame.Length);
                AndroidJavaObject rect4 = new AndroidJavaObject("android.graphics.Rect", 0, 0, jbytes2.Call<int>("getWidth"), jbytes2.Call<int>("getHeight"));
                Debug.Log(f.file + " frame decode: " + (jbytes2 != null));
                frame = null;
                
                int x_1 = Convert.ToInt32(f.x1 >= 10000 ? (w - (f.x1-10000) * k) : (f.x1 * k));
                int y_1 = Convert.ToInt32(f.y1 >= 10000 ? (h - (f.y1-10000) * k) : (f.y1 * k));
                int x_2 = Convert.ToInt32(f.x2 * k);
                int y_2 = Convert.ToInt32(f.y2 >= 10000 ? (h - (f.y2-10000) * k) : (f.y2 * k));
                
                AndroidJavaObject rect5 = new AndroidJavaObject("android.graphics.Rect", x_1, y_1, x_2, y_2);
                canvas.Call("drawBitmap", jbytes2, rect4, rect5, paint);
                Debug.Log("draw ok");
                jbytes2.Dispose();
            }
            
            AndroidJavaObject baos = new AndroidJavaObject("java.io.ByteArrayOutputStream");
            AndroidJavaClass compressFormatClass = new AndroidJavaClass("android.graphics.Bitmap$CompressFormat");
            AndroidJavaObject pngValue = compressFormatClass.CallStatic<AndroidJavaObject>("valueOf", "PNG");
            outputBitmap.Call<bool>("compress", pngValue, 100, baos);
            byte[] outputByteArray = baos.Call<byte[]>("toByteArray");
            Debug.Log("final size "+outputByteArray.Length);
            baos = null;

            File.WriteAllBytes(GetTempDirectory() + "screenshot.png", outputByteArray);


            byte[] resizedArray;
            
            // resize
            if(scaleAspect > 1.01f)
            {
                AndroidJavaObject outputBitmap2 = bitmapClass.CallStatic<AndroidJavaObject>("createBitmap", tw, th, ARGB_8888Value);
                AndroidJavaObject canvas2 = new AndroidJavaObject("android.graphics.Canvas", outputBitmap2);
                AndroidJavaObject baos2 = new AndroidJavaObject("java.io.ByteArrayOutputStream");
                canvas2.Call("drawBitmap", outputBitmap, rect, rect3, paint2);
                outputBitmap = null;
                Debug.Log("resized to "+tw+","+th);
                outputBitmap2.Call<bool>("compress", pngValue, 100, baos2);
                outputBitmap2 = null;
                resizedArray = baos2.Call<byte[]>("toByteArray");
                Debug.Log("final size (tw) "+resizedArray.Length);
                baos2 = null;
                File.WriteAllBytes(GetTempDirectory() + "screenshottw.png", resizedArray);
                IsShotResizedForTwitter = true;
            }
            else
            {
                outputBitmap = null;
            }
            
            outputByteArray = null;
            resizedArray = null;
            
            GC.Collect();
        }
    }

    private static string cachedTempDir = null;
    private static string AndroidGetCacheDir()
    {
        string ret = string.Empty;
        using(AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"))
        {
            AndroidJavaObject context = activity.Call<AndroidJavaObject>("getCacheDir");
            ret = context.Call<string>("getAbsolutePath");
        }
        return ret;
    }
    
    public static string GetTempDirectory()
    {
        if(!string.IsNullOrEmpty(cachedTempDir))
            return cachedTempDir;
        
        if(IsAndroid())
        {
            cachedTempDir = AndroidGetCacheDir();
        }
        else if(IsIOS())
        {
            cachedTempDir = Marshal.PtrToStringAnsi(_iosGetTempDirectory());
        }
        else
        {
            cachedTempDir = UnityEngine.Application.temporaryCachePath;
        }
        
        if(cachedTempDir.EndsWith("/") == false)
            cachedTempDir += "/";
        return cachedTempDir;
    }

    private static string cachedDocDir = null;
    private static string AndroidGetDocumentsDir()
    {
        string ret = string.Empty;
        using(AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"))
        {
            AndroidJavaObject context = activity.Call<AndroidJavaObject>("getDir", "data", 1);
            ret = context.Call<string>("getAbsolutePath");
        }
        return ret;
    }
    
    public static string GetDocumentsDirectory()
    {
        if(!string.IsNullOrEmpty(cachedDocDir))
            return cachedDocDir;
        
        if(IsAndroid())
        {
            cachedDocDir = AndroidGetDocumentsDir();
        }
        else
        {
            cachedDocDir = UnityEngine.Application.persistentDataPath;
        }
        
        if(cachedDocDir.EndsWith("/") == false)
            cachedDocDir += "/";
        
        Debug.Log("Doc dir: "+cachedDocDir);
        return cachedDocDir;
    }
    
    private static string cacheLanguage = null;
    private static AndroidJavaObject juLocale = null;
    private static AndroidJavaObject defLocale = null;
    
    private static string AndroidGetLanguage()
    {
        if(juLocale == null)
        {
            juLocale = new AndroidJavaClass("java.util.Locale");
            defLocale = juLocale.CallStatic<AndroidJavaObject>("getDefault");
        }
        return defLocale.Call<string>("getLanguage");
    }
    
    private static string AndroidGetCountry()
    {
        if(juLocale == null)
        {
            juLocale = new AndroidJavaClass("java.util.Locale");
            defLocale = juLocale.CallStatic<AndroidJavaObject>("getDefault");
        }
        return defLocale.Call<string>("getCountry");
    }
    
    public static string GetLanguage()
    {
        if(!IsIOS() && !IsAndroid())
        {
            return "ru";
        }
        
        if(string.IsNullOrEmpty(cacheLanguage))
        {
            if(IsAndroid())
            {
                cacheLanguage = AndroidGetLanguage();
            }
            else if(IsIOS())
            {
                cacheLanguage = Marshal.PtrToStringAnsi(_iosGetLanguage());
            }
            
            cacheLanguage = cacheLanguage.ToLower();
            
            bool bIgnore = true;
            for(int i = 0; i < Locale.SupportedLocales.Length; i++)
            {
                if(cacheLanguage == Locale.SupportedLocales[i])
                {
                    bIgnore = false;
                    break;
                }
            }
            
            if(bIgnore)
            {
                cacheLanguage = "en";
            }
            
        }
        
        return cacheLanguage;
    }
    
    private static AndroidJavaObject osBuildVer;
    private static string AndroidGetVersion()
    {
        if(osBuildVer == null)
        {
            osBuildVer = new AndroidJavaClass("android.os.Build$VERSION");
        }
        return osBuildVer.GetStatic<string>("RELEASE");
    }
    
    public static string GetVersion()
    {
        if (IsAndroid())
        {
            return AndroidGetVersion();
        }
        else if (!IsIOS())
        {
            return string.Empty;
        }

        return Marshal.PtrToStringAnsi(_iosGetVersion());
    }
    
    public static string GetModel()
    {
        if(!IsIOS())
        {
            return SystemInfo.deviceModel;
        }

        return Marshal.PtrToStringAnsi(_iosGetModel());
    }

    private static string AndroidGetPackageName()
    {
        string ret = string.Empty;
        using(AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"))
        {
            ret = activity.Call<string>("getPackageName");
        }
        return ret;
    }

    private static string cacheBundleID = null;
    public static string GetBundleID()
    {
        if (!IsIOS() && !IsAndroid())
        {
            return string.Empty;
        }

        if (!string.IsNullOrEmpty(cacheBundleID))
        {
            return cacheBundleID;
        }
        
        if(IsAndroid())
        {
            cacheBundleID = AndroidGetPackageName();
        }
        else if(IsIOS())
        {
            cacheBundleID = Marshal.PtrToStringAnsi(_iosGetBundleID());
        }
        return cacheBundleID;
    }
    
    private static string cachedBundleVersion = null;
    public static string GetBundleVersion()
    {
        if (!IsIOS() && !IsAndroid())
        {
            return string.Empty;
        }

        if (!string.IsNullOrEmpty(cachedBundleVersion))
        {
            return cachedBundleVersion;
        }
        
        if(IsAndroid())
        {
            int flags = 0x80;//PackageManager.GET_META_DATA
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject mainActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject pMgr = mainActivity.Call<AndroidJavaObject>("getPackageManager");
            AndroidJavaObject pName = mainActivity.Call<AndroidJavaObject>("getPackageName");
            AndroidJavaObject packageInfoObject = pMgr.Call<AndroidJavaObject>("getPackageInfo", pName, flags);
            cachedBundleVersion = packageInfoObject.Get<int>("versionCode").ToString();
        }
        else if(IsIOS())
        {
            cachedBundleVersion = Marshal.PtrToStringAnsi(_iosGetBundleVersion());
        }
        return cachedBundleVersion;
    }
    
    private static string cachedBundleBuildVersion = null;
    public static string GetBundleBuildVersion()
    {
        if (!IsIOS() && !IsAndroid())
        {
            return string.Empty;
        }

        if (!string.IsNullOrEmpty(cachedBundleBuildVersion))
        {
            return cachedBundleBuildVersion;
        }
        
        if(IsAndroid())
        {
            int flags = 0x80;//PackageManager.GET_META_DATA
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject mainActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject pMgr = mainActivity.Call<AndroidJavaObject>("getPackageManager");
            AndroidJavaObject pName = mainActivity.Call<AndroidJavaObject>("getPackageName");
            AndroidJavaObject packageInfoObject = pMgr.Call<AndroidJavaObject>("getPackageInfo", pName, flags);
            cachedBundleBuildVersion = packageInfoObject.Get<String>("versionName");
        }
        else if(IsIOS())
        {
            cachedBundleBuildVersion = Marshal.PtrToStringAnsi(_iosGetBundleBuildVersion());
        }
        return cachedBundleBuildVersion;
    }
    
    public static string GetOpenUDID()
    {
        if(IsIOS())
        {
            return Marshal.PtrToStringAnsi(_iosGetOpenUDID());
        }
        else if(IsAndroid())
        {
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject mainActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject contentResolver = mainActivity.Call<AndroidJavaObject>("getContentResolver");
            AndroidJavaClass android_secure = new AndroidJavaClass("android.provider.Settings$Secure");
            string android_id = android_secure.CallStatic<string>("getString", contentResolver, "android_id");
            return android_id;
        }
        
        return SystemInfo.deviceUniqueIdentifier;
    }
    
    public static string GetAdvertisingID()
    {
        if(IsAndroid())
        {
            AndroidJavaObject mainActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject contentResolver = mainActivity.Call<AndroidJavaObject>("getContentResolver");
            AndroidJavaClass android_secure = new AndroidJavaClass("android.provider.Settings$Secure");
            return android_secure.CallStatic<string>("getString", contentResolver, android_secure.GetStatic<string>("ANDROID_ID"));
        }
        else if(IsIOS())
        {
            return Marshal.PtrToStringAnsi(_iosGetAdvertisingID());
        }
        
        return string.Empty;
    }
    
    public static string GetCountry()
    {
        if(IsAndroid())
        {
            return AndroidGetCountry();
        }
        else if(!IsIOS())
        {
            return string.Empty;
        }
        return Marshal.PtrToStringAnsi(_iosGetCountry());
    }
    
    public static void SendToReviewApp(string id)
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + GetBundleID());
    }
    
    public static void SendToUpdateApp(string id)
    {
        if(!IsIOS())
        {
            return;
        }
        
        IntPtr ptr = Marshal.StringToHGlobalAnsi(id);
        _iosSendToUpdateApp(ptr);
        Marshal.FreeHGlobal(ptr);
    }
    
    public static string GetLog()
    {
        if(!IsIOS())
        {
            return string.Empty;
        }
        
        return Marshal.PtrToStringAnsi(_iosGetLog());
    }
    
    public static bool IsMusicPlaying()
    {
        if (!IsIOS())
        {
            return false;
        }
        
        return _iosIsMusicPlaying() == 1;
    }
    
    public static void SetBadgeNumber(int n)
    {
        if (!IsIOS())
        {
            return;
        }
        
        _iosSetBadgeNumber(n);
    }
    
    public static void ExcludeFromBackup(string path)
    {
        if (!IsIOS())
        {
            return;
        }
        
        IntPtr ptr = Marshal.StringToHGlobalAnsi(path);
        _iosExcludeFromBackup(ptr);
        Marshal.FreeHGlobal(ptr);
    }
    
    public static void AndroidNotification(int id, string title, string text, long timeOffset, long interval = 0)
    {
        if (!IsAndroid())
        {
            return;
        }
        
        string bundle_id = GetBundleID();
        AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject resources = activity.Call<AndroidJavaObject>("getResources");
        AndroidJavaObject calendar = new AndroidJavaClass("java.util.Calendar").CallStatic<AndroidJavaObject>("getInstance");
        long now = new AndroidJavaClass("java.lang.System").CallStatic<long>("currentTimeMillis");
        AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", activity, new AndroidJavaClass("com.talritec.starbornwanderersandroid.timealarm.TimeAlarm"));
        intent.Call<AndroidJavaObject>("putExtra", bundle_id + ".smallicon", resources.Call<int>("getIdentifier", "app_icon", "drawable", bundle_id));
        intent.Call<AndroidJavaObject>("putExtra", bundle_id + ".contenttitle", title);
        intent.Call<AndroidJavaObject>("putExtra", bundle_id + ".contenttext", text);
        intent.Call<AndroidJavaObject>("putExtra", bundle_id + ".notificationid", id);

        AndroidJavaClass PendingIntentCls = new AndroidJavaClass("android.app.PendingIntent");
        int flags = PendingIntentCls.GetStatic<int>("FLAG_UPDATE_CURRENT");
        AndroidJavaObject broadcast = PendingIntentCls.CallStatic<AndroidJavaObject>("getBroadcast", activity, id, intent, flags);
        AndroidJavaObject am = activity.Call<AndroidJavaObject>("getSystemService", activity.GetStatic<string>("ALARM_SERVICE"));
        
        if (interval == 0)
        {
            am.Call("set", am.GetStatic<int>("RTC_WAKEUP"), (now + timeOffset), broadcast);
        }
        else
        {
            am.Call("setRepeating", am.GetStatic<int>("RTC_WAKEUP"), (now + timeOffset), interval, broadcast);
        }
    }
    
    public static void AndroidClearAllNotifications()
    {
        if (!IsAndroid())
        {
            return;
        }
        
        AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject am = activity.Call<AndroidJavaObject>("getSystemService", activity.GetStatic<string>("NOTIFICATION_SERVICE"));
        am.Call("cancelAll");
    }
    
    private static AndroidJavaObject mWiFiManager = null;
    private static string AndroidGetMacAddress()
    {
        string adr = string.Empty;
        
        if (mWiFiManager == null)
        {
            using (AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"))
            {
                mWiFiManager = activity.Call<AndroidJavaObject>("getSystemService", "wifi");
            }
        }
            
        adr = mWiFiManager.Call<AndroidJavaObject>("getConnectionInfo").Call<string>("getMacAddress");
        
        return new StringBuilder(32)
            .Append(adr.Substring(0, 2))
            .Append(adr.Substring(3, 2))
            .Append(adr.Substring(6, 2))
            .Append(adr.Substring(9, 2))
            .Append(adr.Substring(12, 2))
            .Append(adr.Substring(15, 2))
            .ToString();
    }

    public static string GetMacAddress()
    {
        if (IsAndroid())
        {
            return AndroidGetMacAddress();
        }
        
        string adr = "000000000000";

        try
        {
            foreach (System.Net.NetworkInformation.NetworkInterface nInterface in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                System.Net.NetworkInformation.PhysicalAddress address = nInterface.GetPhysicalAddress();
                if (address.ToString() != string.Empty)
                {
                    adr = address.ToString();
                    break;
                }
            }
        }
        catch (System.Exception)
        {
            return adr;
        }

        return adr;
    }
    
    public static string GetDefaultUserName()
    {
        string nick = System.Environment.UserName + "@" + System.Environment.MachineName;
        return nick.Substring(0, Math.Min(16, nick.Length));
    }

    public static string GetSafeStringHash(string data)
    {
        SHA512 sha512 = SHA512.Create();
        byte[] hash_b = sha512.ComputeHash(Encoding.UTF8.GetBytes(data));
        return Encoding.UTF8.GetString(hash_b);
    }

    public enum BuildStatuses
    {
        VALID = 784,
        COMPROMISED = 783,
    }

    public static BuildStatuses GetBuildStatus()
    {
        GameSettings gs = GameSettings.S;

        AndroidJavaObject rootActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        string packageName = rootActivity.Call<string>("getPackageName");

        if (!GetSafeStringHash(packageName).Equals(gs.AndroidReleasePackageNameHashCode))
        {
            return BuildStatuses.COMPROMISED;
        }

        AndroidJavaObject packageManager = rootActivity.Call<AndroidJavaObject>("getPackageManager");
        string storeName = packageManager.Call<string>("getInstallerPackageName", packageName);

        if (storeName != null && (GetSafeStringHash(storeName).Equals(gs.AndroidGooglePlayStoreHashCode) || GetSafeStringHash(storeName).Equals(gs.AndroidAmazonStoreHashCode)))
        {
            return BuildStatuses.VALID;
        }

        return BuildStatuses.COMPROMISED;
    }

    public struct SAnyValue
    {
        private Int32 iVal;
        private double dVal;
        private IntPtr sVal;
        private Int32 handle;
        private Int32 type;
    }

    
    private struct AndroidFrame
    {
        public string file;
        public int x1,y1,x2,y2;
    }
}
