using System;

namespace EvvaRex
{
    /// <summary>
    /// Forma JSON de una licencia tal como la envia el servidor; Licencia.GetFromJSON la lee.
    /// </summary>
    internal class licenciajson
    {
        public string llave { get; set; }
        public string codigolicencia { get; set; }
        public string unqID { get; set; }
        public string programa { get; set; }
        public string modulo { get; set; }
        public DateTime desde { get; set; }
        public DateTime hasta { get; set; }
        public int puestos { get; set; }
        public int Version { get; set; }
        public float AppVersion { get; set; }
    }
}
