using UnityEngine;

/// <summary>
/// On each level prefab: the ten targets in the picture and their icons in the left strip.
/// </summary>
public class LevelContainer : MonoBehaviour
{
    public static LevelContainer Instance;
    public GameObject[] Sobj;
    public GameObject[] Bobj;
    /// <summary>
    /// A target counts as found when it lies within this distance of the lens.
    /// </summary>
    public float radius = 0.5f;
    public int scorePerObj = 100;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Finds every target still shown in the strip that lies under the lens; the tenth find ends
    /// the level.
    /// </summary>
    public void CheckObjects(GameObject lens)
    {
        for (int i = 0; i < Sobj.Length; i++)
        {
            float dx = Bobj[i].transform.position.x - lens.transform.position.x;
            float dy = Bobj[i].transform.position.y - lens.transform.position.y;
            if (Sobj[i].activeSelf && dx * dx + dy * dy <= radius * radius)
            {
                Sobj[i].SetActive(false);
                PlaygroundController.Instance.LastFindObj += 1;
                PlaygroundController.Instance.CurrentScore += scorePerObj;
                if (PlaygroundController.Instance.LastFindObj == 10)
                    PlaygroundController.Instance.StartEndLevel();
            }
        }
    }
}
