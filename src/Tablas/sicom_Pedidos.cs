/*
 * Holds an order header with its key fields, dates, amounts, payment data and preparation
 * tracking. The fields tipcom, tipfac, nrosuc, nrofac, nrocli, fecent, fecvto, fectrx and hortrx
 * recur in sicom_PedidosDetalle.
 */
using System;

namespace ElnoZa.WSRalbedex
{
    public class sicom_Pedidos
    {
        public string tipcom { get; set; }
        public string tipfac { get; set; }
        public int nrosuc { get; set; }
        public int nrofac { get; set; }
        public int nrocli { get; set; }
        public string moneda { get; set; }
        /// <summary>
        /// These value-type fields are not nullable, so an unset date reads as DateTime.MinValue, a
        /// number as 0, and a flag as false.
        /// </summary>
        public System.DateTime fecent { get; set; }
        public System.DateTime fecvto { get; set; }
        public System.DateTime fectrx { get; set; }
        public string hortrx { get; set; }
        public int coniva { get; set; }
        public string concepto { get; set; }
        public bool estado { get; set; }
        /// <summary>
        /// The amounts are decimal, so sums of importe and the tax fields keep exact cents.
        /// </summary>
        public decimal importe { get; set; }
        public decimal iva21 { get; set; }
        public decimal iva105 { get; set; }
        public decimal nogravado { get; set; }
        public decimal descuento { get; set; }
        public decimal interes { get; set; }
        public decimal imppgo { get; set; }
        public int tipoPago { get; set; }
        public string cuit { get; set; }
        public string idUsuario { get; set; }
        /// <summary>
        /// preparado, usrPreparo, usrControlo, bultos and ubicacion carry the order's preparation
        /// state.
        /// </summary>
        public bool preparado { get; set; }
        public string usrPreparo { get; set; }
        public int codEstado { get; set; }
        public string observaciones { get; set; }
        public string usrControlo { get; set; }
        public int bultos { get; set; }
        public string ubicacion { get; set; }
    }
}
