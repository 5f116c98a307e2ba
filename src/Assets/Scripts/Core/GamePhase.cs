/*
 * Lists the game's phases; their underlying values run from 0 to 3 in declared order.
 */
namespace Guerra2D
{
    public enum GamePhase
    {
        FriendlyDeployment,
        EnemyDeployment,
        Battle,
        Victory
    }
}
