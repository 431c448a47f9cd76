/// <summary>
/// Counts down a duration while running (fed by Update) and calls back when done; it then stops until started or reset.
/// </summary>
public class Timer
{
    protected float m_duration;
    protected float m_timeLeft;
    protected bool m_isRunning;
    protected System.Action m_onDone;

    public Timer(float p_duration, bool p_isRunning, System.Action p_onDone)
    {
        m_duration = p_duration;
        m_timeLeft = p_duration;
        m_isRunning = p_isRunning;
        m_onDone = p_onDone;
    }

    public void Update(float p_deltaTime)
    {
        if (!m_isRunning)
        {
            return;
        }
        m_timeLeft -= p_deltaTime;
        if (m_timeLeft <= 0f)
        {
            m_isRunning = false;
            m_onDone();
        }
    }

    /// <summary>
    /// Runs again, this once for p_duration.
    /// </summary>
    public void Reset(float p_duration)
    {
        m_timeLeft = p_duration;
        m_isRunning = true;
    }

    /// <summary>
    /// Runs, from the full duration when p_restart, else from where it stopped.
    /// </summary>
    public void Start(bool p_restart)
    {
        if (p_restart)
        {
            m_timeLeft = m_duration;
        }
        m_isRunning = true;
    }
}
