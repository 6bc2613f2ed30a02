/*
 * Runs the game loop over a row of Level children. A round ends when a totem side change makes
 * DidWin find a match, or when Update sees the sky reach sunset. Each outcome runs a coroutine
 * that pauses input, drives the crowd and sound, then fades and moves to the next sibling level,
 * or back to the first once the crowd is gone.
 */
using UnityEngine;
using System.Collections;

public class LevelManager : MonoBehaviour
{
    public Level currentLevel;

    public Transform totemBase;

    public Color[] colors;

    public PeopleManager m_PeopleManager;
    public Sky m_Sky;
    public Transform m_FXSuccess;
    public ScreenFade m_ScreenFade;
    public ScreenShake m_ScreenShake;

    public static LevelManager singleton;
    /// <summary>
    /// While true, Update skips the sunset check and TotemPiece ignores mouse input; both sequences
    /// set it at their start and clear it before moving on.
    /// </summary>
    public bool m_GamePaused;

    public Animation[] m_TotemAnimations;
    
    void Start()
    {
        StartNextLevel();
        singleton = this;
    }

    private void StartNextLevel()
    {
        currentLevel.gameObject.SetActive(true);

        // Restarting the day clears hasSunset, so the next Update does not trigger another loss
        // straight away.
        m_Sky.StartDay();

        m_FXSuccess.gameObject.SetActive(false);

        StartCoroutine(m_ScreenFade.FadeIn(1.0f));
        
    }

    void LevelWon()
    {
        currentLevel.gameObject.SetActive(false);

        StartCoroutine(VictorySequence());
    }


    void Update()
    {
        if (!m_GamePaused)
        {
            if (m_Sky.hasSunset)
            {
                OnSunset();
            }
        }
    }

    void EndLevel()
    {
        // destory all totems in base
        foreach (Transform child in totemBase)
        {
            Destroy(child.gameObject);
        }

        // Levels are siblings under this object, so the next level is the child after the current
        // one's index.
        var currentLevelIndex = currentLevel.transform.GetSiblingIndex();
        currentLevel = transform.GetChild(currentLevelIndex + 1).GetComponent<Level>();
        // A non-null pieces list means that level already ran SetupLevel, so it is rebuilt here; a
        // first-time level builds itself in its own Start when StartNextLevel activates it.
        if (currentLevel.pieces != null) currentLevel.SetupLevel();

        StartNextLevel();
    }

    IEnumerator VictorySequence()
    {

        m_GamePaused = true;
        m_PeopleManager.Celebrate(); 

        // The last AudioSource on this object is kept for the loss sound that LoseSequence plays.
        AudioSource[] sources = GetComponents<AudioSource>();

        for (int i = 0; i < sources.Length; i++)
        {
            AudioSource source = sources[i];

            // Play every sound except the last one
            if (i != sources.Length - 1)
            {
                if (!source.isPlaying)
                {
                    source.PlayOneShot(source.clip);
                }
            }
        }

        for (int i = 0; i < currentLevel.pieces.Count; i++)
        {
            TotemPiece piece = currentLevel.pieces[i];

            int random;

            // Because Random.Range has an exclusive integer upper bound, every piece but the top
            // one gets an animation from indices 0 to 10, and the top piece gets one from index 11
            // to the end of the array.
            if (i == currentLevel.pieces.Count - 1)
            {
                // last one
                random = UnityEngine.Random.Range(11, m_TotemAnimations.Length);
            }
            else
            {
                // any but last
                random = UnityEngine.Random.Range(0, 11);
            }

            Animation anim = Instantiate(m_TotemAnimations[random]);

            anim.transform.parent = currentLevel.TotemBase;
            anim.transform.localPosition = piece.transform.localPosition;
            anim.transform.localRotation = Quaternion.AngleAxis(180.0f, Vector3.up);

            var renderers = anim.GetComponentsInChildren<Renderer>();
            foreach (Renderer rend in renderers)
            {
                rend.material.color = currentLevel.TotemColor();
            }
        }


        m_FXSuccess.gameObject.SetActive(true);

        m_GamePaused = true;
        // Celebration runs 1.7 s, dancing 2.3 s more, then a one-second fade completes before the
        // level switches.
        yield return new WaitForSeconds(1.7f);
        m_PeopleManager.Dance();

        yield return new WaitForSeconds(2.3f);

        m_GamePaused = false;
        m_FXSuccess.gameObject.SetActive(false);

        yield return StartCoroutine(m_ScreenFade.FadeOut(1.0f));
        EndLevel();

        m_PeopleManager.Worship();
        m_PeopleManager.IncreasePopulation();
    }

    public void DidWin()
    {
        if (currentLevel.IsMatch())
        {
            Debug.Log("VICTORY! YOU ARE THE GREATEST PLAYER EVER!!!!");
            LevelWon();
        }
    }

    public void OnSunset()
    {
        LevelLost();
    }

    void LevelLost()
    {
        Debug.Log("YOU LOST!!!!");

        StartCoroutine(LoseSequence());
    }

    IEnumerator LoseSequence()
    {
        m_GamePaused = true;

        m_PeopleManager.Panic();
        m_ScreenShake.DoShake(3.0f);

        AudioSource[] sources = GetComponents<AudioSource>();
        AudioSource source = sources[sources.Length - 1];
        source.PlayOneShot(source.clip);

        yield return new WaitForSeconds(3.0f);

        m_PeopleManager.DecreasePopulation();

        yield return StartCoroutine(m_ScreenFade.FadeOut(0.5f));

        m_GamePaused = false;

        m_PeopleManager.Worship();

        // When the crowd is wiped out the game returns to the first level and spawns three people,
        // after a three-second wait.
        if (m_PeopleManager.populationSize <= 0)
        {
            // destory all totems in base
            foreach (Transform child in totemBase)
            {
                Destroy(child.gameObject);
            }

            currentLevel = transform.GetChild(0).GetComponent<Level>();

            m_PeopleManager.SpawnPeople(3);

            yield return new WaitForSeconds(3.0f);

            currentLevel.gameObject.SetActive(true);

            currentLevel.SetupLevel();
        }


        // new totem
        StartNextLevel();
    }
}
