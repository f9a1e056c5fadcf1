/*
 * Public enum naming the two measurement systems, metric and imperial.
 */
namespace MiveDor.Business
{
    public enum UnitSystem
    {
        Metric,
        Imperial
    }
}
