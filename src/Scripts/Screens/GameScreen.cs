/*
 * Gameplay screen entry whose load and unload only show or hide its own GameObject; Display does
 * nothing.
 */
using UnityEngine;

public class GameScreen : APlayableScreen
{
    private MPPGameManager m_gameplayRoot;

    public override void Load()
    {
        gameObject.SetActive(true);
    }

    public override void Display()
    {
    }

    public override void Unload()
    {
        gameObject.SetActive(false);
    }

    public override string GetName()
    {
        return "GameScreen";
    }
}
