/*
 * Turns a light on outside the daytime hour window and off inside it, polling the shared
 * DayController clock ten times a second rather than every frame.
 */
using UnityEngine;

public class LightSourceController : CachedMonoBehaviour
{
    public Light LightSource;

    private DayController dayController;

    /// <summary>
    /// Defaults: 6AM
    /// </summary>
    public byte MinDayHour = 6;
    /// <summary>
    /// Defaults: 10PM
    /// </summary>
    public byte MaxDayHour = 22;

    private float nextVisibilityCheckTime;

    void Start()
    {
        dayController = DayController.S;
    }

    void Update()
    {
        if (Time.time >= nextVisibilityCheckTime)
        {
            byte hour = dayController.CurrentHour;
            // With the defaults 6 and 22, hours 6 through 21 count as day and the light is off;
            // from hour 22 through hour 5 it is on.
            bool bShouldBeOn = hour >= MinDayHour && hour < MaxDayHour;

            // Writes enabled only when it differs from the wanted state.
            if (this.LightSource.enabled != !bShouldBeOn)
            {
                this.LightSource.enabled = !bShouldBeOn;
            }

            nextVisibilityCheckTime = Time.time + 0.1f;
        }
    }
}
