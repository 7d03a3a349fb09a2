namespace Model.Battle.Map
{
    /// <summary>
    /// An object that occupies a map cell; the hero touches it on reaching it.
    /// </summary>
    public interface ICellObject
    {
        void Touch();
    }
}
