/*
 * Holds one license record: key, license code, program and module codes, seat count, validity
 * dates and versions. GetFromJSON turns a JSON payload into a one-element list of Licencia,
 * returning null on any failure, while the constructors fill fields directly. Values are stored as
 * given, with no checks.
 */
using Newtonsoft.Json;
using System;


using System.Collections.Generic;

namespace EvvaRex
{
    public class Licencia
    {
        private int id;
        private string nroLlave;
        private string nroLicencia;
        private string unqId;
        private string idPrograma;
        private string codModulo;
        int idCliente;
        private int puestos;
        private DateTime desde;
        private DateTime hasta;
        private DateTime timestamp;
        string modulos;

        private int version;
        private float appVersion;

        public int Version { get => version; set => version = value; }
        public float AppVersion { get => appVersion; set => appVersion = value; }
        public int Id { get => id; set => id = value; }
        public string NroLlave { get => nroLlave; set => nroLlave = value; }
        
        /// <summary>
        /// Lista de modulos, separados por ;
        /// Ej: RH;BLC
        /// </summary>
        public string Modulos
        {
            get { return modulos; }
            set { modulos = value; }
        }
        /// <summary>
        /// Backed by idPrograma; CodigoLicencia below is likewise backed by nroLicencia.
        /// </summary>
        public string CodPrograma { get => idPrograma; set => idPrograma = value; }
        public string CodModulo { get => codModulo; set => codModulo = value; }
        public int IdCliente { get => idCliente; set => idCliente = value; }
        public int Puestos { get => puestos; set => puestos = value; }
        public DateTime Desde { get => desde; set => desde = value; }
        public DateTime Hasta { get => hasta; set => hasta = value; }
        public DateTime Timestamp { get => timestamp; set => timestamp = value; }
        public string CodigoLicencia { get => nroLicencia; set => nroLicencia = value; }
        public string UnqId { get => unqId; set => unqId = value; }

        public List<Licencia> GetFromJSON(string json)
        {
            try
            {
                List<Licencia> lic = new List<Licencia>();

                // Removes every backslash before parsing, so a payload whose quotes arrive
                // escaped, such as {\"llave\":...}, parses as plain JSON; backslashes inside
                // values are removed too.
                licenciajson l = JsonConvert.DeserializeObject<licenciajson>(json.Replace("\\",""));

                // Both CodModulo and Modulos take the single modulo value; Id, IdCliente and
                // Timestamp stay at their defaults.
                lic.Add(new Licencia()
                {
                    NroLlave = l.llave,
                    CodigoLicencia = l.codigolicencia,
                    UnqId = l.unqID,
                    CodPrograma = l.programa,
                    CodModulo = l.modulo,
                    Modulos = l.modulo,
                    Desde = l.desde,
                    Hasta = l.hasta,
                    Puestos = l.puestos,
                    Version = l.Version,
                    AppVersion = l.AppVersion
                });

                return lic;
            }
            catch (Exception)
            {
                // Any failure, such as null json, malformed JSON or a payload of null, yields null
                // rather than an empty list.
                return null;
            }
        }

        /// <summary>
        /// Leaves CodigoLicencia, UnqId, Modulos, Timestamp, Version and AppVersion at their
        /// defaults.
        /// </summary>
        public Licencia(int id, string nroLlave, string codPrograma, string codModulo, int idCliente, int puestos, DateTime desde, DateTime hasta)
        {
            Id = id;
            NroLlave = nroLlave;
            CodPrograma = codPrograma;
            CodModulo = codModulo;
            IdCliente = idCliente;
            Puestos = puestos;
            Desde = desde;
            Hasta = hasta;
        }
        /// <summary>
        /// Used by the object initializer in GetFromJSON and by ClienteHTTP.GetLicencia.
        /// </summary>
        public Licencia() { }
    }
}
