/*
 * Turns one totem block about y in side-sized steps while the player drags horizontally. The block
 * eases toward a target rotation every frame. Each time the drag crosses into a new side, a click
 * plays and LevelManager checks for a win, and releasing the drag snaps back to the current side.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Behavior controlling the rotation of the block when clicked/dragged
/// </summary>
public class TotemPiece : MonoBehaviour
{
    private const float ROTATION_SPEED = 0.5f;

    public Renderer[] m_Sides;
    private Vector3 m_StartDragPosition;
    private Quaternion m_StartRotation;
    private Quaternion m_TargetRotation;

    public int m_NumSides = 4;
    private float m_AngleIncrements;
    public List<Sticker> m_Stickers;
    private float m_CurrentAngle;
    private int m_CurrentSide;
    


    // Use this for initialization
    void Start()
    {
        // With 4 sides the steps are 90 degrees apart; the block starts on a random side, so the
        // stack begins unaligned.
        m_AngleIncrements = 360.0f / m_NumSides;

        m_CurrentAngle = 0.0f;
        m_CurrentSide = UnityEngine.Random.Range(0, m_NumSides);
        m_CurrentAngle = m_CurrentSide * m_AngleIncrements;
        m_TargetRotation = Quaternion.AngleAxis(m_CurrentAngle, Vector3.up);
    }

    void Update ()
    {
        // Slerping a fixed half of the remaining gap each frame gives a frame-rate dependent ease
        // toward the target.
        transform.localRotation = Quaternion.Slerp(transform.localRotation, m_TargetRotation, ROTATION_SPEED);
    }

    void OnMouseDown()
    {
        if (LevelManager.singleton.m_GamePaused)
        {
            return;
        }

        m_StartDragPosition = Input.mousePosition;
        m_StartRotation = transform.localRotation;
    }

    void OnMouseDrag()
    {
        if (LevelManager.singleton.m_GamePaused)
        {
            return;
        }

        float diff = Input.mousePosition.x - m_StartDragPosition.x;

        // Half a degree per pixel, opposite to the drag: from side 1 at 90°, dragging 100 pixels
        // right gives 40°, which rounds to side 0.
        float newAngle = diff * -ROTATION_SPEED;
        float targetAngle = (m_CurrentAngle + newAngle) % 360.0f;

        int targetSide = Mathf.RoundToInt(targetAngle / m_AngleIncrements);

        if (targetSide == m_NumSides)
        {
            targetSide = 0;
        }

        if (targetSide != m_CurrentSide)
        {
            AudioSource source = GetComponent<AudioSource>();
            source.PlayOneShot(source.clip);


            // Because % keeps the sign, from side 0 a 120-pixel drag right gives -60°, which
            // rounds to -1 and wraps to side 3 of 4.
            if (targetSide < 0)
            {
                targetSide = m_NumSides + targetSide;
            }
            m_CurrentSide = targetSide;
            m_CurrentAngle = m_CurrentSide * m_AngleIncrements;
            m_TargetRotation = Quaternion.AngleAxis(m_CurrentAngle, Vector3.up);
            // Resetting the drag origin measures further dragging from the newly chosen side, so
            // one long drag can step through several sides.
            m_StartDragPosition = Input.mousePosition;
            m_StartRotation = m_TargetRotation;
            Debug.Log(m_CurrentSide);
            LevelManager.singleton.DidWin();
        }
        else
        {
            // Within the same side the block just follows the drag angle, giving feedback without
            // changing the selected side.
            m_TargetRotation = Quaternion.AngleAxis(targetAngle, Vector3.up);
        }
    }

    void OnMouseUp()
    {
        if (LevelManager.singleton.m_GamePaused)
        {
            return;
        }

        m_CurrentAngle = m_CurrentSide * m_AngleIncrements;
        m_TargetRotation = Quaternion.AngleAxis(m_CurrentAngle, Vector3.up);
    }

    public Sticker CurrentSticker()
    {
        return m_Stickers[m_CurrentSide];
    }

    public float CurrentAngle()
    {
        return m_CurrentAngle;
    }

    // Assign each side a sticker and colour the totem
    public void AddStickers(List<Sticker> stickers, Color color)
    {
        // Side i shows stickers[i], the same index CurrentSticker uses; other side counts get no
        // textures but are still coloured.
        if (m_NumSides == 4)
        {
            m_Sides[0].material.mainTexture = stickers[0].texture;
            m_Sides[1].material.mainTexture = stickers[1].texture;
            m_Sides[2].material.mainTexture = stickers[2].texture;
            m_Sides[3].material.mainTexture = stickers[3].texture;
        }
        else if (m_NumSides == 3)
        {
            m_Sides[0].material.mainTexture = stickers[0].texture;
            m_Sides[1].material.mainTexture = stickers[1].texture;
            m_Sides[2].material.mainTexture = stickers[2].texture;
        }

        m_Stickers = stickers;

        foreach(Renderer rend in m_Sides)
        {
            rend.material.color = color;
        }
    }
}
