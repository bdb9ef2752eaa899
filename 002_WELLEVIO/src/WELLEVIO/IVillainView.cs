namespace WELLEVIO
{
    /// <summary>
    /// Marks the Spine-based villain views.
    /// </summary>
    public interface IVillainView
    {
    }
}
