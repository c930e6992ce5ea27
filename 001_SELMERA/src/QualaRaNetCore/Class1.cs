/*
 * Imports both generated service-client namespaces; Class1 declares no members.
 */
using ServiceReference1;
using ServiceReference3;

namespace QualaRaNetCore
{
    public class Class1
    {
    }
}
