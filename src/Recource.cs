/*
 * Holds an amount of resource at a fixed spot, picked once from a seed built from its position
 * (times the level seed when LevelSettings exists), so the same spot and seed give the same
 * amount. MinusRecource takes from that amount. As the amount falls to 80, 60, 40 and 20 percent
 * of the start, it asks RecourceDestroy for states 0 to 3. Emptying the resource sets state 4 and
 * destroys it. SetRecourceCountByState rebuilds the amount from a state number without a
 * multiplayer notice.
 */
using UnityEngine;

public class Recource : MonoBehaviour, IPosition
{
    public Vector2Int RandomRecCount;

    private int countOfRecource;
    private int startRecCount;

    [HideInInspector]
    public bool Destroying;

    private Vector2 currentPosition;

    public Vector2 Position => currentPosition;
    public float PositionX => currentPosition.x;

    public int StartCountOfRecource => startRecCount;

    private RecourceDestroy destroyHandler;

    public static int GetSeedByPosition(Vector2 position)
    {
        // Example: position (3.7, -2.2) truncates to (3, -2), giving 103 * 98 = 10094 before any
        // level seed multiplies it.
        int x = ((int)position.x + 100) * ((int)position.y + 100);
        if (LevelSettings.instance) {
            return ((LevelSettings.instance.LevelSeed) * x);
        }
        return x;
    }
    
    private void Start()
    {
        currentPosition = transform.position;
        // Reseeds Unity's global Random, so later Random calls anywhere continue from this
        // sequence.
        Random.InitState(GetSeedByPosition(currentPosition));
        // The int overload excludes the upper bound, so the count lies from RandomRecCount.x to
        // RandomRecCount.y - 1.
        countOfRecource = Random.Range(RandomRecCount.x, RandomRecCount.y);
        startRecCount = countOfRecource;
        destroyHandler = GetComponent<RecourceDestroy>();
    }

    public bool MinusRecource(int countOfRec, bool notifyMultiplayer = true)
    {
        if (destroyHandler)
        {
            // Only a strictly positive remainder keeps the resource alive; taking exactly what is
            // left counts as emptying it.
            if (countOfRecource - countOfRec > 0)
            {
                countOfRecource -= countOfRec;

                // Example: with start 50 the thresholds are 10, 20, 30 and 40. A count of 25 first
                // matches 30 and gives state 1. A count above 40 changes no state.
                if (countOfRecource <= (int)(startRecCount * 0.2f))
                    destroyHandler.SetNewState(3, notifyMultiplayer);
                else if (countOfRecource <= (int)(startRecCount * 0.4f))
                    destroyHandler.SetNewState(2, notifyMultiplayer);
                else if (countOfRecource <= (int)(startRecCount * 0.6f))
                    destroyHandler.SetNewState(1, notifyMultiplayer);
                else if (countOfRecource <= (int)(startRecCount * 0.8f))
                    destroyHandler.SetNewState(0, notifyMultiplayer);

                return true;
            }
            else
            {
                // Clearing destroyHandler below makes every later call return false, so
                // destruction runs at most once.
                if (!Destroying)
                {
                    destroyHandler.SetNewState(4, notifyMultiplayer);
                    destroyHandler.FullDestroy();
                    destroyHandler = null;
                }

                // True only when the take exactly emptied the resource; a larger take returns
                // false even though the resource is still destroyed.
                return countOfRecource == countOfRec;
            }
        }
        return false;
    }
    public void SetRecourceCountByState(int newState)
    {
        // Example: start 50 and state 2 give 50 * 2 * 0.2 = 20. The take of 1 leaves 19, which
        // reapplies state 2 without a network notice. State 4 gives 0, so the take destroys the
        // resource.
        countOfRecource = (int)(startRecCount * (4 - newState) * 0.2f);
        MinusRecource(1, false);
    }
}

public interface IPosition
{
    public Vector2 Position { get; }
    public float PositionX { get; }
}
