namespace MelriZo.Models.Enums
{
    /// <summary>
    /// Stored in a byte.
    /// </summary>
    public enum FieldRole : byte
    {
        Title = 0,
        Regular = 1,
        SubTitle = 2
    }
}
