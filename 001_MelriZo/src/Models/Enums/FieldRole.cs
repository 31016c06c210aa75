namespace MelriZo.Models.Enums
{
    /// <summary>
    /// Stored in a byte. The numeric order (Title 0, Regular 1, SubTitle 2) differs from the
    /// declared order.
    /// </summary>
    public enum FieldRole : byte
    {
        Title = 0,
        Regular = 1,
        SubTitle = 2
    }
}
