// Stand-in for the desktop host's Midas IAppServer COM interface: the members KBpMarak implements, nothing more.
using System;

namespace Midas
{
    /// <summary>
    /// Declared as a plain .NET interface without the ComImport, Guid and InterfaceType attributes
    /// that the interface imported from the Midas type library carries, so here it is not a COM
    /// type.
    /// </summary>
    public interface IAppServer
    {
        Object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref Object Params, ref Object OwnerData);
        Object AS_DataRequest(string ProviderName, object Data);
        Object AS_GetProviderNames();
        Object AS_GetParams(string ProviderName, ref Object OwnerData);
        Object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref Object OwnerData);
        void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData);
    }
}
