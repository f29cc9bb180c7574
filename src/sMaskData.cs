/// <summary>
/// One labelled group of covered tiles while game.ReCalcBody counts them.
/// </summary>
public class sMaskData
{
    public int index;
    public int num;
}
