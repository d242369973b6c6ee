using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the dynamic textures (icons and pictures under UI/Textures) into texture widgets by name
/// and unloads each one when no widget shows it any more.
/// </summary>
public static class UITexturesManager
{
	private const string TexturesFolder = "UI/Textures";

	private static readonly Dictionary<string, Texture> texturesMap = new Dictionary<string, Texture>();
	private static readonly Dictionary<string, int> usersCountMap = new Dictionary<string, int>();
	private static readonly Dictionary<UITexture, string> widgetsMap = new Dictionary<UITexture, string>();

	/// <summary>
	/// Shows the texture at the path (under UI/Textures, "/Items/axe" for example) in the widget,
	/// releasing the one it showed before. The widget is shown when the texture exists.
	/// </summary>
	public static void Load(UITexture widget, string path)
	{
		Unload(widget);
		Texture texture;
		if (!texturesMap.TryGetValue(path, out texture))
		{
			texture = Resources.Load<Texture>(TexturesFolder + path);
			if (texture == null)
			{
				Debug.LogWarning("Failed to load texture " + path);
				widget.Visible = false;
				return;
			}
			texturesMap[path] = texture;
			usersCountMap[path] = 0;
		}
		usersCountMap[path]++;
		widgetsMap[widget] = path;
		widget.mainTexture = texture;
		widget.Visible = true;
	}

	/// <summary>Takes the widget's dynamic texture away; the texture is unloaded once no widget uses it.</summary>
	public static void Unload(UITexture widget)
	{
		string path;
		if ((object)widget == null || !widgetsMap.TryGetValue(widget, out path))
		{
			return;
		}
		widgetsMap.Remove(widget);
		if (widget != null)
		{
			widget.mainTexture = null;
		}
		if (--usersCountMap[path] == 0)
		{
			Resources.UnloadAsset(texturesMap[path]);
			texturesMap.Remove(path);
			usersCountMap.Remove(path);
		}
	}
}
