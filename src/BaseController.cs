using UnityEngine;

/// <summary>
/// One screen's controller; GameManager calls Init when its layout opens, Process every frame while
/// it is open, and Release when it closes.
/// </summary>
public abstract class BaseController : MonoBehaviour
{
    public abstract void Init();

    public virtual void Release()
    {

    }

    public virtual void Process()
    {

    }
}
