/*
 * Enumerates sort keys: node id, node order, or both combined.
 */
namespace SingletonLogger.Logger.Persistency.Model.Filters
{
    public enum OrderBy { node_id, node_order, node_id_and_node_order };
}
