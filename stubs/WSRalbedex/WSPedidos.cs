// Stand-in for the company's WSRalbedex server: the WSPedidos operations, each computing its
// answer from the data in memory with the rules of shared/wspedidos.md.
using System.Globalization;
using System.ServiceModel;
using ElnoZa.WSRalbedex;

/// <summary>
/// Answers the WSPedidos SOAP operations from one Datos object held in memory, and every read or
/// write of it runs inside a single lock. Orders are found by the four-part key tipcom, tipfac,
/// nrosuc and nrofac, and their lines by the same key, ordered by item. Stock is looked up in the
/// user's deposit, which is the user's idSucursal when it is set and not 0, and 2 otherwise; the
/// locations are listed largest quantity first. Order lists sort by fecent for "Fecha", by concepto
/// with ordinal comparison for "Cliente", and by nrosuc for any other value, then by nrofac. Each
/// write returns "OK" or a Spanish message that names the missing order, line or rack, or the stock
/// that would go below zero.
/// </summary>
[ServiceContract(Namespace = "http://tempuri.org/")]
public class WSPedidos
{
    readonly Datos d;
    readonly object gate = new object();

    public WSPedidos(Datos datos)
    {
        d = datos;
    }

    /// <summary>The user's idSucursal when it has one that is not 0, else deposit 2.</summary>
    int Deposito(string idUser)
    {
        var usuario = d.Usuarios.FirstOrDefault(u => u.idUser == idUser);
        return usuario?.idSucursal is decimal sucursal && sucursal != 0 ? (int)sucursal : 2;
    }

    /// <summary>The product's locations with stock in the user's deposit, largest first.</summary>
    List<sicom_stUbicaciones> ConStock(string idUser, int rubro, string codmer)
    {
        int deposito = Deposito(idUser);
        return d.Stock.Where(s => s.deposito == deposito && s.rubro == rubro && s.codmer == codmer && s.cantidad > 0)
            .OrderByDescending(s => s.cantidad).ToList();
    }

    sicom_Pedidos Pedido(string tipcom, string tipfac, int nrosuc, int nrofac) =>
        d.Pedidos.FirstOrDefault(p => p.tipcom == tipcom && p.tipfac == tipfac && p.nrosuc == nrosuc && p.nrofac == nrofac);

    IEnumerable<sicom_PedidosDetalle> Lineas(sicom_Pedidos p) => d.Detalles
        .Where(l => l.tipcom == p.tipcom && l.tipfac == p.tipfac && l.nrosuc == p.nrosuc && l.nrofac == p.nrofac).OrderBy(l => l.item);

    IEnumerable<sicom_Pedidos> Pendientes(string idUser) =>
        d.Pedidos.Where(p => !p.preparado && (string.IsNullOrEmpty(p.idUsuario) || p.idUsuario == idUser));

    static sicom_Pedidos[] Ordenar(IEnumerable<sicom_Pedidos> pedidos, string orden) => (orden switch
    {
        "Fecha" => pedidos.OrderBy(p => p.fecent),
        "Cliente" => pedidos.OrderBy(p => p.concepto, StringComparer.Ordinal),
        _ => pedidos.OrderBy(p => p.nrosuc),
    }).ThenBy(p => p.nrofac).ToArray();

    [OperationContract]
    public bool ValidaUsuario(string idUser, string password)
    {
        lock (gate) return d.Usuarios.Any(u => u.idUser == idUser && u.Password == password && u.Estado != false);
    }

    [OperationContract]
    public secUsuarios BuscaUsuario(string idUser)
    {
        lock (gate) return d.Usuarios.FirstOrDefault(u => u.idUser == idUser);
    }

    [OperationContract]
    public sicom_Pedidos[] BuscaPedidosPendientes(string orden, string idUser)
    {
        lock (gate) return Ordenar(Pendientes(idUser), orden);
    }

    [OperationContract]
    public sicom_Pedidos[] BuscaPedidosPreparados(string orden, string idUser)
    {
        lock (gate) return Ordenar(d.Pedidos.Where(p => p.preparado && p.idUsuario == idUser), orden);
    }

    [OperationContract]
    public sicom_Pedidos BuscaPedidoNrosucNrofac(int nrosuc, int nrofac)
    {
        lock (gate) return d.Pedidos.FirstOrDefault(p => p.nrosuc == nrosuc && p.nrofac == nrofac);
    }

    [OperationContract]
    public sicom_Pedidos BuscaPedido(string tipcom, string tipfac, int nrosuc, int nrofac)
    {
        lock (gate) return Pedido(tipcom, tipfac, nrosuc, nrofac);
    }

    [OperationContract]
    public sicom_PedidosDetalle[] BuscaDetalle(string tipcom, string tipfac, int nrosuc, int nrofac)
    {
        lock (gate)
        {
            var pedido = Pedido(tipcom, tipfac, nrosuc, nrofac);
            return pedido == null ? new sicom_PedidosDetalle[0] : Lineas(pedido).ToArray();
        }
    }

    [OperationContract]
    public AppDetallePedido[] ArmaDetallePedido(string idUser, string tipcom, string tipfac, int nrosuc, int nrofac)
    {
        lock (gate)
        {
            var pedido = Pedido(tipcom, tipfac, nrosuc, nrofac);
            return pedido == null ? new AppDetallePedido[0] : Lineas(pedido).Select(l => new AppDetallePedido
            {
                item = l.item,
                cantidades = l.cantidad + "/" + l.cantLeida,
                nombre = l.codmer + " - " + d.Productos.FirstOrDefault(p => p.rubro == l.rubro && p.codmer == l.codmer)?.nombre,
                ubicaciones = string.Join("\n", ConStock(idUser, l.rubro, l.codmer).Select(s => $"{s.rack} {s.columna} {s.fila} {s.altura} ({s.cantidad})")),
            }).ToArray();
        }
    }

    [OperationContract]
    public sicom_Productos BuscaProducto(int rubro, string codmer)
    {
        lock (gate) return d.Productos.FirstOrDefault(p => p.rubro == rubro && p.codmer == codmer);
    }

    [OperationContract]
    public sicom_Productos BuscaProductoCodbar(string codbar)
    {
        if (!decimal.TryParse(codbar, NumberStyles.Number, CultureInfo.InvariantCulture, out var numero))
        {
            return null;
        }
        lock (gate) return d.Productos.FirstOrDefault(p => p.codbar == numero);
    }

    [OperationContract]
    public sicom_Productos BuscaProductoNombre(string nombre)
    {
        lock (gate) return d.Productos.FirstOrDefault(p => p.nombre == nombre);
    }

    [OperationContract]
    public sicom_stUbicaciones[] BuscaUbicaciones(string idUser, int rubro, string codmer, int cantidad)
    {
        lock (gate) return ConStock(idUser, rubro, codmer).ToArray();
    }

    [OperationContract]
    public sicom_stRack BuscastUbicacion(int deposito, string rack, string columna, int fila, int altura)
    {
        lock (gate) return d.Racks.FirstOrDefault(r => r.deposito == deposito && r.rack == rack && r.columna == columna && r.fila == fila && r.altura == altura);
    }

    [OperationContract]
    public string AgregaMovStock(DateTime fecha, int deposito, string rack, string columna, int fila, int altura, int rubro, string codmer, int cantidad)
    {
        lock (gate)
        {
            if (BuscastUbicacion(deposito, rack, columna, fila, altura) == null)
            {
                return $"La ubicación {rack} {columna} {fila} {altura} no es un rack del depósito {deposito}";
            }
            var stock = d.Stock.FirstOrDefault(s => s.deposito == deposito && s.rack == rack && s.columna == columna && s.fila == fila
                && s.altura == altura && s.rubro == rubro && s.codmer == codmer);
            if ((stock?.cantidad ?? 0) + cantidad < 0)
            {
                return $"No hay stock suficiente de {rubro}-{codmer} en {rack} {columna} {fila} {altura}";
            }
            if (stock == null)
            {
                d.Stock.Add(stock = new sicom_stUbicaciones { deposito = deposito, rack = rack, columna = columna, fila = fila, altura = altura, rubro = rubro, codmer = codmer });
            }
            stock.cantidad += cantidad;
            return "OK";
        }
    }

    [OperationContract]
    public AppConsultaStock ConsultaStock(string idUser, int rubro, string codmer)
    {
        lock (gate)
        {
            var ubicaciones = ConStock(idUser, rubro, codmer);
            return new AppConsultaStock
            {
                Stock = ubicaciones.Sum(s => s.cantidad),
                ubicaciones = string.Join("\n", ubicaciones.Select(s => $"{s.rack} {s.columna} {s.fila} {s.altura}: {s.cantidad}")),
            };
        }
    }

    [OperationContract]
    public string BuscaPedidosAdicionalesUser(int rubro, string codmer, string pedido, string idUser)
    {
        lock (gate) return string.Join(", ", Ordenar(Pendientes(idUser), "Pedido")
            .Where(p => p.nrosuc + "-" + p.nrofac != pedido && Lineas(p).Any(l => l.rubro == rubro && l.codmer == codmer))
            .Select(p => p.nrosuc + "-" + p.nrofac));
    }

    /// <summary>
    /// The order's line of that product; item picks among several lines of it. A product on
    /// another line of the order is found too, so the screen can tell it from the selected one.
    /// </summary>
    [OperationContract]
    public sicom_PedidosDetalle BuscaDetalleRC(string tipcom, string tipfac, int nrosuc, int nrofac, int rubro, string codmer, int item)
    {
        lock (gate) return d.Detalles.Where(l => l.tipcom == tipcom && l.tipfac == tipfac && l.nrosuc == nrosuc && l.nrofac == nrofac
            && l.rubro == rubro && l.codmer == codmer).OrderBy(l => l.item != item).FirstOrDefault();
    }

    [OperationContract]
    public string ModificaPedidosDetalles(string tipcom, string tipfac, int nrosuc, int nrofac, int nrocli, int rubro, string codmer, int item,
        DateTime fecent, DateTime fecvto, DateTime fectrx, string hortrx, int cantidad, decimal precio, decimal cantLeida)
    {
        lock (gate)
        {
            var l = d.Detalles.FirstOrDefault(x => x.tipcom == tipcom && x.tipfac == tipfac && x.nrosuc == nrosuc && x.nrofac == nrofac && x.item == item);
            if (l == null)
            {
                return $"No existe la línea {item} del pedido {nrosuc}-{nrofac}";
            }
            (l.nrocli, l.rubro, l.codmer, l.fecent, l.fecvto, l.fectrx, l.hortrx, l.cantidad, l.precio, l.cantLeida) =
                (nrocli, rubro, codmer, fecent, fecvto, fectrx, hortrx, cantidad, precio, (int)cantLeida);
            return "OK";
        }
    }

    [OperationContract]
    public string ModificaPedido(string tipcom, string tipfac, int nrosuc, int nrofac, int nrocli, string moneda, DateTime fecent, DateTime fecvto,
        DateTime fectrx, string hortrx, int coniva, string concepto, bool estado, decimal importe, decimal iva21, decimal iva105, decimal nogravado,
        decimal descuento, decimal interes, decimal imppgo, int tipoPago, string cuit, string idUsuario, bool preparado, string usrPreparo,
        int codEstado, string observaciones, string usrControlo)
    {
        lock (gate)
        {
            var p = Pedido(tipcom, tipfac, nrosuc, nrofac);
            if (p == null)
            {
                return $"No existe el pedido {nrosuc}-{nrofac}";
            }
            (p.nrocli, p.moneda, p.fecent, p.fecvto, p.fectrx, p.hortrx, p.coniva, p.concepto, p.estado, p.importe, p.iva21, p.iva105) =
                (nrocli, moneda, fecent, fecvto, fectrx, hortrx, coniva, concepto, estado, importe, iva21, iva105);
            (p.nogravado, p.descuento, p.interes, p.imppgo, p.tipoPago, p.cuit, p.idUsuario, p.preparado, p.usrPreparo, p.codEstado, p.observaciones, p.usrControlo) =
                (nogravado, descuento, interes, imppgo, tipoPago, cuit, idUsuario, preparado, usrPreparo, codEstado, observaciones, usrControlo);
            return "OK";
        }
    }

    [OperationContract]
    public string ConfirmaControl(string tipcom, string tipfac, int nrosuc, int nrofac, string idUser, string observaciones, int bultos, string ubicacion)
    {
        lock (gate)
        {
            var p = Pedido(tipcom, tipfac, nrosuc, nrofac);
            if (p == null)
            {
                return $"No existe el pedido {nrosuc}-{nrofac}";
            }
            (p.usrControlo, p.bultos, p.ubicacion, p.idUsuario) = (idUser, bultos, ubicacion, "");
            if (!string.IsNullOrEmpty(observaciones))
            {
                p.observaciones = observaciones;
            }
            return "OK";
        }
    }
}
