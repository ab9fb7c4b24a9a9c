/*
 * Sets up the game-type screen: Init hides the small banner and loops this screen's music, while
 * Release and Process do nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SCTypeGame : BaseController
{

    public static SCTypeGame Instance;
    public AudioSource SCTSource;
    public AudioClip SCTAClip;

    void Awake()
    {
        Instance = this;
    }

    public override void Init()
    {
        ManagerGoogle.Instance.HideSmallBanner();
        AudioController.PlayStream(SCTSource, SCTAClip, true);
    }

    public override void Release()
    {

    }



    public override void Process()
    {

    }
}
