/*
 * Default pimple behaviour that subclasses extend. Start computes a camera zoom size from the
 * camera manager's third zoom level, scaled up for mega pimples. UpdateProgress counts pop
 * progress, and Hurt clears the active flag while the game manager's OnHurt coroutine runs.
 * Selecting flattens the x and y rotation and disengaging tweens back to the stored angles. Linked
 * objects are kept in a stack and destroyed together with the pimple.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PimpleImpl : APimpleBase
{
    /// <summary>
    /// Read through GetAllowableDistance.
    /// </summary>
    public float m_allowableDistance = 0.2f;
    protected int m_maxHurtCount = 5;
    protected int m_hurtcount;
    protected int m_popProgress;

    protected bool m_isActive;
    /// <summary>
    /// Reported by IsPoppable, and passed by subclasses to the game manager on a successful pop.
    /// </summary>
    protected bool m_isRequired = true;

    protected Vector3 m_origRot;

    protected Camera m_camera;

    protected Stack<GameObject> m_linkedPimples;
    [SerializeField] protected GameObject m_linkedPimplePrefab;

    /// <summary>
    /// Only a starting value, because Start replaces it with the camera manager's zoom for
    /// ZoomLevel.Third.
    /// </summary>
    protected float m_cameraZoomSize = 0.4096f;

    public GameObject GetLinkedPimplePrefab()
    {
        return m_linkedPimplePrefab;
    }

    public bool IsPoppable()
    {
        return m_isRequired;
    }

    public void SetIsPoppable(bool p_isRequired)
    {
        m_isRequired = p_isRequired;
    }

    public virtual void Start()
    {
        m_camera = Camera.main;
        m_cameraZoomSize = m_camera.GetComponent<MPPCameraManager>().GetZoomValueForLevel(ZoomLevel.Third);

        if (IsMega())
        {
            // Mega pimples get 1.8 times the zoom value, so a level value of 0.4 becomes 0.72.
            m_cameraZoomSize *= 1.8f;
        }
    }

    public void AddLinkedPimple(GameObject p_linkedObject)
    {
        // The stack is created on the first link only, which is why DestroySelf checks it for
        // null.
        if (m_linkedPimples == null)
            m_linkedPimples = new Stack<GameObject>();

        m_linkedPimples.Push(p_linkedObject);
    }

    public int MaxHurt
    {
        get
        {
            return m_maxHurtCount;
        }
    }

    public float GetAllowableDistance()
    {
        return m_allowableDistance;
    }

    public float GetCameraZoomSize()
    {
        return m_cameraZoomSize;
    }

    public virtual Vector3 GetSqueezablePoint()
    {
        // Screen-space position of this transform as seen by the main camera.
        return Camera.main.WorldToScreenPoint(transform.position);
    }

    public virtual int GetProgress()
    {
        return m_popProgress;
    }

    public virtual void UpdateProgress()
    {
        PlayGoodSFX();
        m_popProgress++;
        m_isActive = true;
    }

    public void PlayGoodSFX()
    {
        MonoSingleton<MPPAudioManager>.instance.PlayVoiceSFX(VoiceSFX.HumanGood);
    }

    public void PlaySurprisedSFX()
    {
        MonoSingleton<MPPAudioManager>.instance.PlayVoiceSFX(VoiceSFX.HumanSurprised);
    }

    public virtual IEnumerator Hurt()
    {
        m_isActive = false;
        // Yielding the nested coroutine waits for OnHurt to finish, so input stays inactive for
        // its whole length.
        yield return GameManager.OnHurt();
        m_isActive = true;
    }

    public virtual void Reset()
    {
        m_popProgress = 0;
    }

    public void SetPimpleType(Pimple p_type)
    {
        m_pimpleType = p_type;
    }

    public override void OnPimplePopFail()
    {
    }

    public override void OnPimplePopSuccess()
    {
    }

    public override void OnPimpleEngaged()
    {
    }

    public override void OnPimpleSelected()
    {
        // The angles are stored before flattening so that OnPimpleDisengaged can tween back to
        // them.
        m_origRot = transform.eulerAngles;

        transform.DORotate(new Vector3(0f, 0f, m_origRot.z), 0.75f).SetEase(Ease.InSine);
    }

    public override void OnPimpleDisengaged()
    {
        Debug.Log(GetType().Name + ": OnPimpleDisengaged");

        // If OnPimpleSelected never ran, m_origRot is still the zero vector and the pimple turns
        // to zero rotation.
        transform.DORotate(new Vector3(m_origRot.x, m_origRot.y, m_origRot.z), 0.75f).SetEase(Ease.InSine);
        GameManager.OnPimpleDisengaged();
    }

    public override bool IsZoomable()
    {
        return true;
    }

    public virtual void RotateAtRandomValue()
    {
        Vector3 rot = transform.rotation.eulerAngles;
        // The integer overload excludes the maximum, so z becomes a whole number from 0 to 358.
        rot.z = Random.Range(0, 359);
        transform.eulerAngles = rot;
    }

    public void DestroySelf()
    {
        Debug.Log(GetType().Name + ": Destroy Self");
        if (m_linkedPimples != null)
        {
            // Linked objects are popped and destroyed one by one before the pimple's own
            // GameObject is destroyed.
            while (m_linkedPimples.Count > 0)
            {
                Destroy(m_linkedPimples.Pop());
            }
        }
        Destroy(gameObject);
    }
}
