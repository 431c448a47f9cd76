/*
 * Base for pimple components: it stores the pimple type and a game manager reference, and it
 * declares the pop, engage, disengage, select and zoom hooks that subclasses fill in.
 */
using UnityEngine;

public abstract class APimpleBase : MonoBehaviour
{
    public Pimple m_pimpleType;

    [HideInInspector] public MPPGameManager GameManager;

    public abstract void OnPimplePopFail();
    public abstract void OnPimplePopSuccess();
    public abstract void OnPimpleEngaged();
    public abstract void OnPimpleDisengaged();
    public abstract void OnPimpleSelected();

    public virtual bool IsMega()
    {
        // Compares underlying enum values, so every Pimple member declared at or after
        // Whitehead_Mega counts as mega.
        return m_pimpleType >= Pimple.Whitehead_Mega;
    }

    public abstract bool IsZoomable();
}
