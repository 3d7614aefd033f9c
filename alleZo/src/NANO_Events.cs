using System;
using System.Runtime.InteropServices;

namespace alleZo
{
    /// <summary>
    /// Interface de eventos (origem COM) de NANO_Class. Nenhum evento é disparado hoje, por isso
    /// ela não declara membros.
    /// </summary>
    [Guid("0D509ECA-3598-4285-80CB-FEA23E8D2183")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface NANO_Events
    {
    }
}
