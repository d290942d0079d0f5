/*
 * Derives the distance score from the player's z position each frame and shows it with the best
 * score. It switches obstacle spawning to hard once the score reaches 400.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreManager : MonoBehaviour
{
    public int score;
    public int bestScore;

    public Transform player;
    public Text scoreTextUI;
    public Text bestScoreTextUI;
    public ObstacleSpawnManager obstacleSpawnManager;
    // Start is called before the first frame update
    void Start()
    {
        bestScoreTextUI.text = "Best:" + bestScore + "m";
    }

    // Update is called once per frame
    void Update()
    {
        // A z of 1000 gives 300m, and hard mode starts near z 1334.
        score = (int)(player.position.z * 0.3);
        scoreTextUI.text = score+"m";
        if (400 <= score)
        {
            obstacleSpawnManager.easy = false;
        }
        if (bestScore <= score)
        {
            bestScoreTextUI.text = "Best:" + score + "m";
        }
    }
}
