/*
 * Holds a user record with login id, password, names, document, company and branch links,
 * point-of-sale numbers, session and password settings, status and creation date. Most numeric,
 * flag and date fields are nullable, so an absent value arrives as null.
 */
using System;

namespace ElnoZa.WSRalbedex
{
    public class secUsuarios
    {
        public string idUser { get; set; }
        public string Password { get; set; }
        public string Apellido { get; set; }
        public string Nombre { get; set; }
        /// <summary>
        /// Read these through HasValue or a fallback, because a missing value is null rather than
        /// zero.
        /// </summary>
        public Nullable<int> idEmpresa { get; set; }
        public Nullable<decimal> idSucursal { get; set; }
        public Nullable<decimal> idArea { get; set; }
        public Nullable<int> TipoDoc { get; set; }
        public Nullable<decimal> NroDoc { get; set; }
        public string idCateg { get; set; }
        public Nullable<int> PuntoVentaFC { get; set; }
        public Nullable<int> PuntoVentaOT { get; set; }
        public Nullable<int> DiasCambioPass { get; set; }
        public Nullable<bool> Estado { get; set; }
        public Nullable<int> Sesiones { get; set; }
        public Nullable<int> FinalizaSesion { get; set; }
        public Nullable<System.DateTime> FechaDeAlta { get; set; }
    }
}
