namespace EvvaRex
{
    /// <summary>
    /// Cuerpo JSON que ClienteHTTP envia al proxy de licencias.
    /// </summary>
    public class LicenciaDataCliente
    {
    }
}
