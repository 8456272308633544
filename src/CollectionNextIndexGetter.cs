/// <summary>
/// Hands out the indexes of a pool of count items in turn: 0, 1, ..., count - 1, then 0 again.
/// </summary>
public class CollectionNextIndexGetter
{
    private readonly int count;
    private int current;

    public CollectionNextIndexGetter(int count)
    {
        this.count = count;
    }

    public int Next
    {
        get
        {
            int index = current;
            current = (current + 1) % count;
            return index;
        }
    }
}
