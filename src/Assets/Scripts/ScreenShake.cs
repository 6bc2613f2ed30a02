using UnityEngine;

public class ScreenShake : MonoBehaviour
{
    private Vector3 m_CentrePosition;

    public float shakeAmount = 0.3f;//A higher value shakes the camera harder.
    private float shake = 0f;//Set this to a value greater than 0 to shake the camera.

    public void DoShake(float duration)
    {
        shake = duration;
        // The centre is captured here and restored when the countdown ends. Calling this mid-shake
        // captures the displaced position.
        m_CentrePosition = transform.localPosition;
    }

    void Update()
    {
        if (shake > 0)
        {
            transform.localPosition = m_CentrePosition + UnityEngine.Random.insideUnitSphere * shakeAmount;
            shake -= Time.deltaTime;
            if (shake <= 0)
            {
                transform.localPosition = m_CentrePosition;
            }
        }
        else
        {
            shake = 0f;
        }
    }
}
