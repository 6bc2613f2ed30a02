/*
 * Maintains the crowd of person sprites. Wins add a capped fraction of the current count, losses
 * remove at least a minimum, and LevelManager reads populationSize to detect an empty crowd. The
 * four group calls play one named animator state on every person at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class PeopleManager : MonoBehaviour
{
    public Transform[] m_TemplateBack;
    public RuntimeAnimatorController m_BackController;
    public RuntimeAnimatorController m_SideController;
    public RuntimeAnimatorController m_Back45Controller;
    private List<Transform> m_People;

    public float m_SpawnInnerRadius = 10.0f;
    public float m_SpawnOuterRadius = 20.0f;

    public float m_IncreasePopulationPerWin = 0.5f;
    public float m_DecreasePopulationPerLose = 0.5f;

    public int m_MaxIncreasePerWin = 50;
    public int m_MinDecreasePerWin = 4;
        
    public int populationSize
    {
        get
        {
            return m_People.Count;
        }
    }

    void Start()
    {
        m_People = new List<Transform>();

        SpawnPeople(3);
    }

    void Update()
    {
        // For testing...
        if (Input.GetKeyUp(KeyCode.UpArrow))
        {
            IncreasePopulation();
        }

        if (Input.GetKeyUp(KeyCode.DownArrow))
        {
            DecreasePopulation();
        }
    }

    public void IncreasePopulation()
    {
        // With the defaults, 10 people give round(10 × 0.5) = 5 new people; the cap of 50 only
        // bites above about 100 people.
        int increase = Mathf.RoundToInt(m_People.Count * m_IncreasePopulationPerWin);
        increase = Mathf.Min(increase, m_MaxIncreasePerWin);

        SpawnPeople(increase);
    }

    public void DecreasePopulation()
    {
        int decrease = Mathf.RoundToInt(m_People.Count * m_DecreasePopulationPerLose);
        // The minimum makes small crowds fall fast: with 6 people, 3 is raised to 4, leaving 2,
        // and with 3 people all of them are removed.
        decrease = Mathf.Max(decrease, m_MinDecreasePerWin);

        KillPeople(decrease);
    }

    public void SpawnPeople(int numPeople)
    {
        for (int i = 0; i < numPeople; i++)
        {
            // The angle spans 0 to 180 degrees and z is negated, so people sit on a half ring with
            // z at or below zero, between the inner and outer radius from this object.
            float direction = UnityEngine.Random.Range(0.0f, Mathf.PI);
            Vector3 pos;
            pos.x = Mathf.Cos(direction);
            pos.y = 0.0f;
            pos.z = -Mathf.Sin(direction);
            pos = pos * UnityEngine.Random.Range(m_SpawnInnerRadius, m_SpawnOuterRadius);

            int templateIndex = 0;
            Transform template = m_TemplateBack[templateIndex];
            Transform copy = Instantiate(template);

            copy.parent = transform;
            copy.localPosition = pos;


            float angle = direction * Mathf.Rad2Deg;
            Debug.Log(angle);

            // Side view
            if (angle <= 30 || angle >= 150)
            {
                copy.GetComponent<Animator>().runtimeAnimatorController = m_SideController;
            }
            // Back 45 view
            else if (angle >= 30 && angle <= 60 || angle <= 150 && angle >= 120)
            {
                copy.GetComponent<Animator>().runtimeAnimatorController = m_Back45Controller;
            }

            // flip the sprite
            if (angle >= 120)
            {
                copy.localScale = new Vector3(copy.localScale.x * -1, copy.localScale.y, copy.localScale.z);
            }

            m_People.Add(copy);
        }
    }

    public void Celebrate()
    {
        foreach (Transform person in m_People)
        {
            person.GetComponent<Animator>().Play("Male_Celebrate");
        }
    }

    public void Dance()
    {
        foreach (Transform person in m_People)
        {
            person.GetComponent<Animator>().Play("Male_Dance");
        }
    }

    public void Worship()
    {
        foreach (Transform person in m_People)
        {
            person.GetComponent<Animator>().Play("Male_Worship");
        }
    }

    public void Panic()
    {
        foreach (Transform person in m_People)
        {
            person.GetComponent<Animator>().Play("Male_Panic");
        }
    }

    private void KillPeople(int numPeople)
    {
        // Clamping at zero lets a decrease larger than the crowd empty it; people are removed at
        // random indices until the target count is reached.
        int remaining = m_People.Count - numPeople;
        remaining = Mathf.Max(remaining, 0);

        while (m_People.Count > remaining)
        {
            int index = UnityEngine.Random.Range(0, m_People.Count);
            Transform pers = m_People[index];
            Destroy(pers.gameObject);
            m_People.RemoveAt(index);
        }
    }
}
