/*
 * Drives the day-night cycle by rotating this object about z and dimming the sun light. During the
 * day a fraction runs from 0 to 1 over m_DayLength seconds, and then a night phase follows.
 * hasSunset stays true for the whole night, until StartDay or the night's end.
 */
using UnityEngine;

public class Sky : MonoBehaviour
{
    public Light m_Sunlight;

    private float m_RotationSpeed;

    private float m_PercentageOfDay;

    public float m_DayAngleStart = 110.0f;
    public float m_DayAngleEnd = -110.0f;

    public float m_DayLength = 20.0f;

    private bool m_IsDay = true;

    void Start()
    {
        SetDayLength(m_DayLength);
        StartDay();
    }

    void Update ()
    {
        if (m_IsDay)
        {
            // With the default 20-second day the speed is 1/20 per second, so the fraction reaches
            // 1 after 20 seconds and night begins.
            m_PercentageOfDay += Time.deltaTime * m_RotationSpeed;

            UpdateDayRotation();

            m_Sunlight.intensity = LightIntensity(m_PercentageOfDay);

            if (m_PercentageOfDay >= 1.0f)
            {
                m_IsDay = false;

                m_PercentageOfDay = 0.0f;
            }
        }
        else
        {
            m_PercentageOfDay += Time.deltaTime * 0.3f;

            if (m_PercentageOfDay >= 1.0f)
            {
                m_IsDay = true;
                m_PercentageOfDay = 0.0f;
            }
            else
            {
                float angle = m_DayAngleEnd;

                if (angle < 0)
                {
                    angle = 360.0f + angle;
                }

                // At night the fraction grows by 0.3 per second, about 3.3 seconds in all, and the
                // angle moves from 250 (the end angle wrapped to positive) down to 110, returning
                // the rotation to the start.
                transform.localRotation = Quaternion.Euler(0.0f, 0.0f, angle + m_PercentageOfDay * (m_DayAngleStart - angle));
            }
        }
    }

    private void UpdateDayRotation()
    {
        transform.localRotation = Quaternion.Euler(0.0f, 0.0f, m_DayAngleStart + m_PercentageOfDay * (m_DayAngleEnd - m_DayAngleStart));
    }

    public void StartDay()
    {
        m_PercentageOfDay = 0.0f;
        UpdateDayRotation();

        m_IsDay = true;
    }

    // time is in seconds
    private void SetDayLength(float time)
    {
        m_RotationSpeed = 1.0f / time;
    }

    public bool hasSunset
    {
        get
        {
            return !m_IsDay;
        }
    }

    // LightIntensity makes the light fade in at the start of the day and out at the end.
    private float LightIntensity(float percentageIntoDay)
    {
        // Intensity ramps linearly over the first and last fifth of the day: at 0.1 and at 0.9 it
        // is 0.5.
        float fadeDuration = 0.2f;

        // fade in
        if (percentageIntoDay < fadeDuration)
        {
            return percentageIntoDay / fadeDuration;
        }           

        // fade out
        if (percentageIntoDay > (1.0f - fadeDuration))
        {
            return (1.0f - percentageIntoDay) / fadeDuration;
        }

        return 1.0f;
    }
}
