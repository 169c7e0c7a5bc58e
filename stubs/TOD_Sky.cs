// Stand-in for TOD_Sky, the sky component of the Time of Day asset package. It holds only the
// members the project calls (Instance, Cycle.Hour, IsDay, IsNight, LoadParameters) and the
// sunrise and sunset hours that IsDay needs; it renders nothing.
//
// - Instance is the sky enabled last that is still enabled (set in OnEnable, dropped in
//   OnDisable), or null when there is none.
// - Cycle.Hour is the time of day in hours; an hour outside [0, 24) counts modulo 24.
// - IsDay while SunriseTime <= hour < SunsetTime (6 and 18 unless the parameters say otherwise);
//   IsNight otherwise.
// - LoadParameters(text) reads "Key=Value" lines (':' also separates; '#' or '//' starts a comment;
//   keys ignore case; numbers use '.' for decimals):
//       Cycle.Hour=22.5
//       SunriseTime=6
//       SunsetTime=18
//   Keys the stand-in does not model (the real sky has many more parameters) are skipped, as is a
//   line whose value is not a number; the values of the keys it finds replace the current ones.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

[Serializable]
public class TOD_CycleParameters
{
    /// <summary>The time of day in hours, 0 to 24.</summary>
    public float Hour = 12f;
}

public class TOD_Sky : MonoBehaviour
{
    private static readonly List<TOD_Sky> enabledSkies = new List<TOD_Sky>();

    /// <summary>The sky enabled last, or null when no sky is enabled.</summary>
    public static TOD_Sky Instance
    {
        get
        {
            enabledSkies.RemoveAll(sky => sky == null);
            return enabledSkies.Count > 0 ? enabledSkies[enabledSkies.Count - 1] : null;
        }
    }

    public TOD_CycleParameters Cycle = new TOD_CycleParameters();

    [SerializeField] private float sunriseTime = 6f;
    [SerializeField] private float sunsetTime = 18f;

    /// <summary>The hour the sun rises; day starts then.</summary>
    public float SunriseTime
    {
        get { return sunriseTime; }
    }

    /// <summary>The hour the sun sets; night starts then.</summary>
    public float SunsetTime
    {
        get { return sunsetTime; }
    }

    public bool IsDay
    {
        get
        {
            float hour = HourOfDay();
            return hour >= sunriseTime && hour < sunsetTime;
        }
    }

    public bool IsNight
    {
        get { return !IsDay; }
    }

    private float HourOfDay()
    {
        float hour = Cycle.Hour % 24f;
        return hour < 0f ? hour + 24f : hour;
    }

    private void OnEnable()
    {
        enabledSkies.Remove(this);
        enabledSkies.Add(this);
    }

    private void OnDisable()
    {
        enabledSkies.Remove(this);
    }

    /// <summary>Reads the sky's parameters from text in the format given at the top of this file.</summary>
    public void LoadParameters(string text)
    {
        if (text == null)
        {
            return;
        }
        foreach (string rawLine in text.Split('\n'))
        {
            string line = rawLine;
            int comment = line.IndexOf('#');
            if (comment >= 0)
            {
                line = line.Substring(0, comment);
            }
            comment = line.IndexOf("//", StringComparison.Ordinal);
            if (comment >= 0)
            {
                line = line.Substring(0, comment);
            }
            int separator = line.IndexOfAny(new[] { '=', ':' });
            if (separator <= 0)
            {
                continue;
            }
            string key = line.Substring(0, separator).Trim();
            float value;
            if (!float.TryParse(line.Substring(separator + 1).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                continue;
            }
            switch (key.ToLowerInvariant())
            {
                case "cycle.hour":
                    Cycle.Hour = value;
                    break;
                case "sunrisetime":
                    sunriseTime = value;
                    break;
                case "sunsettime":
                    sunsetTime = value;
                    break;
            }
        }
    }
}
