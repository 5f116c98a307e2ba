namespace Guerra2D
{
    public enum UnitSize
    {
        Section,
        Platoon,
        Company,
        BattalionGroup,
        Regiment,
        Brigade,
        Division
    }
}
