namespace Guerra2D
{
    // Classificação hierárquica das unidades militares.
    // Esta escala é independente do tipo da unidade (infantaria, blindados, artilharia, etc.).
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
