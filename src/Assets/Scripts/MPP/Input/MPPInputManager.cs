/*
 * Singleton that keeps a list of touch receivers; each frame its TouchInputHandler polls the
 * device and calls back the three dispatch methods. Init must run before Update, AddReceiver or
 * any dispatch, since it creates the list and the handler.
 */
using System.Collections.Generic;
using UnityEngine;

public class MPPInputManager : MonoSingleton<MPPInputManager> {

    protected List<ITouchReceiver> m_touchReceivers;
    protected InputHandler m_inputHandler;

    public override void Init() {

        m_touchReceivers = new List<ITouchReceiver>();
        m_inputHandler = new TouchInputHandler(this);
    }

    public void ClearReceivers() {
        m_touchReceivers.Clear();
    }

    void Update() {
        m_inputHandler.OnUpdate();
    }

    public void AddReceiver(ITouchReceiver p_receiver) {
        m_touchReceivers.Add(p_receiver);
    }

    public void RemoveReceiver(ITouchReceiver p_receiver) {
        try {
            // List.Remove returns false for a receiver that is not registered.
            m_touchReceivers.Remove(p_receiver);
        }
        catch(System.Exception pEx) {
            Debug.LogError(pEx.Message);
        }
    }

    public void DispatchNewTouches(List<TouchEvent> p_touches) {
        int i = m_touchReceivers.Count;
        // Walks from the newest receiver to the oldest and stops at the first that returns false,
        // so newer receivers can consume a touch.
        while (--i > -1) { //dispatch recently added receivers first
            bool goDeep = m_touchReceivers[i].OnTouchesBegan(p_touches);
            if(!goDeep) {
                break;
            }
        }
    }

    public void DispatchReleasedTouches(List<TouchEvent> p_touches) { 
        int i = -1;
        // Released and held touches reach every receiver, oldest first.
        while (++i < m_touchReceivers.Count) {
            m_touchReceivers[i].OnTouchesReleased(p_touches);
        }
    }

    public void DispatchHeldTouches(List<TouchEvent> p_touches) {
        int i = -1;
        while (++i < m_touchReceivers.Count) {
            m_touchReceivers[i].OnTouchesHeld(p_touches);
        }
    }

    public override void OnApplicationQuit() {
       if(m_touchReceivers != null) {
            m_touchReceivers.Clear();
        }
        base.OnApplicationQuit();
    }
}
