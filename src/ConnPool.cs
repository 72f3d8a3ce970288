/*
 * Declares ConnPool, an empty class with no members.
 */
using irdb;

namespace irdbTest
{
    public class ConnPool
    {
    }
}
