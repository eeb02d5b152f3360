/*
 * Runs a looping loading effect: every time seconds one more square is switched on, in array
 * order, and once all are on, the next tick hides them all and starts again.
 */
using UnityEngine;

public class ConnectionAnimation : MonoBehaviour
{
    public GameObject[] squares;

    public float time;
    private int index;
    private float currentTime;

    void Start()
    {
        ResetSquares();
    }
    void Update()
    {
        currentTime += Time.deltaTime;
        // With time 0.5 and three squares, the squares appear at about 0.5, 1 and 1.5 seconds, and
        // all go dark at 2.
        if (currentTime > time)
        {
            currentTime = 0;
            if (index >= squares.Length)
            {
                index = 0;
                ResetSquares();
            }
            else
            {
                squares[index].SetActive(true);
                index++;
            }
        }
    }
    void ResetSquares()
    {
        foreach (GameObject g in squares)
        {
            g.SetActive(false);
        }
    }
}
