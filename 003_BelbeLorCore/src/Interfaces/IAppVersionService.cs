/*
 * Exposes the application version as a read-only string.
 */
using System;


namespace BelbeLor.Core.Interfaces
{
    public interface IAppVersionService
    {        
        string Version { get; }        
    }        
}
