/*
 * Describes one rack position by deposito, rack, columna, fila and altura, with its capacidad.
 */
namespace ElnoZa.WSRalbedex
{
    public class sicom_stRack
    {
        public int deposito { get; set; }
        public string rack { get; set; }
        public string columna { get; set; }
        public int fila { get; set; }
        public int altura { get; set; }
        public int capacidad { get; set; }
    }
}
