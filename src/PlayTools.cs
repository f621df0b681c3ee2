/*
 * Exposes public handler methods, one taking an obstacle type and one a colour and count; every
 * body is empty, so a call changes no state.
 */
using UnityEngine;

public class PlayTools : MonoBehaviour
{
    public void OnSweeps()
    {
    }

    public void OnBomb()
    {
    }

    public void OnColSweep()
    {
    }

    public void OnRowSweep()
    {
    }

    public void OnRainbow()
    {
    }

    public void OnGenerateStone()
    {
    }

    public void OnGenerateObstacle(ITEM_TYPE obstacle)
    {
    }

    public void OnGenerateObstacleOpp(ITEM_TYPE obstacle)
    {
    }



    public void OnShuffle()
    {
    }

    public void OnClearGem(int color, int nCount)
    {
    }

    public void OnPlayerWin()
    {
    }

    public void OnOpponentWin()
    {
    }
}
