namespace BelbeLor.Core.Validations
{
    /// <summary>
    /// Set by validation code to show whether the current value passed its rules.
    /// </summary>
    public interface IValidity
    {        
        bool IsValid { get; set; }        
    }     
}
