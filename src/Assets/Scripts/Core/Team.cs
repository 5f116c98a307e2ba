/*
 * Names two sides; Friendly is 0, so it is any Team field's default value.
 */
namespace Guerra2D
{
    public enum Team
    {
        Friendly,
        Enemy
    }
}
