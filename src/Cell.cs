/// <summary>
/// One cell of the simulated field: the living knight on it, and whether a dead knight lies there.
/// </summary>
public class Cell
{
    public Knight knight;
    public bool body;
}
