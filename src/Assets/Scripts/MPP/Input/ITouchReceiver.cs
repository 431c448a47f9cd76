using System.Collections.Generic;

/// <summary>
/// Gets the touches MPPInputManager dispatches. Began goes to the latest added receiver first;
/// returning false stops it going deeper.
/// </summary>
public interface ITouchReceiver
{
    /// <summary>
    /// Held and Released go to every receiver, oldest first.
    /// </summary>
    bool OnTouchesBegan(List<TouchEvent> p_touches);
    void OnTouchesHeld(List<TouchEvent> p_touches);
    void OnTouchesReleased(List<TouchEvent> p_touches);
}
