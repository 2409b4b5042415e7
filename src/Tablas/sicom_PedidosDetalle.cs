/*
 * Holds one order line, keyed by the header fields of sicom_Pedidos plus item, with rubro and
 * codmer naming the product.
 */
using System;

namespace ElnoZa.WSRalbedex
{
    public class sicom_PedidosDetalle
    {
        public string tipcom { get; set; }
        public string tipfac { get; set; }
        public int nrosuc { get; set; }
        public int nrofac { get; set; }
        public int nrocli { get; set; }
        public int rubro { get; set; }
        public string codmer { get; set; }
        public int item { get; set; }
        public System.DateTime fecent { get; set; }
        public System.DateTime fecvto { get; set; }
        public System.DateTime fectrx { get; set; }
        public string hortrx { get; set; }
        /// <summary>
        /// cantidad and cantLeida are both plain ints, so each starts at 0 when unset.
        /// </summary>
        public int cantidad { get; set; }
        public decimal precio { get; set; }
        public int cantLeida { get; set; }
    }
}
