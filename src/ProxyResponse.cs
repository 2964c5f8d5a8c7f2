namespace EvvaRex
{
    /// <summary>
    /// Respuesta del proxy de licencias; hash es la firma de code y data (ver HelperHash).
    /// </summary>
    public class ProxyResponse
    {
        public string code { get; set; }
        public string data { get; set; }
        public string hash { get; set; }
    }
}
