/*
 * Declares EnvironmentCheck, an internal class with no members.
 */
namespace veldaza.CloudCude.Evaluate
{
    class EnvironmentCheck
    {
    }
}
