/// <summary>
/// What a round ends with: the floor reached, the best score before the round, and the coins taken.
/// </summary>
public class GameResult
{
    public int score;

    public int oldBest;

    public int coins;
}
