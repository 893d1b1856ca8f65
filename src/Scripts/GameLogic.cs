/*
 * Starts a level in the Game scene. Awake copies The.nextLevel into The.level, and Win stores the
 * score and records the completion in ProgressLogic under that level's campaign and index.
 */
using UnityEngine;

/// <summary>
/// The "Game" scene: plays The.nextLevel.
/// </summary>
public class GameLogic : MonoBehaviour
{
    public pint score;

    void Awake()
    {
        The.gameLogic = this;
        The.level = The.nextLevel;
        Debug.Log("Playing " + The.level.FullName + " (" + The.gameKind + "), targets " + The.level.TargetScore + "/" + The.level.TargetScore2 + "/" + The.level.TargetScore3);
    }

    public void Win(int scores)
    {
        score = scores;
        ProgressLogic.SetLevelCompleted(The.level.Campaign, The.level.Index, scores);
    }

    void OnGUI()
    {
        ServerLevels.InGameMenu();
    }
}
