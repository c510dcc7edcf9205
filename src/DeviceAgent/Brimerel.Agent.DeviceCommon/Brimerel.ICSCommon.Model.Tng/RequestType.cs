/*
 * HTTP verbs a CommonRequest can carry, and ToString gives the verb's name.
 */
namespace Brimerel.ICSCommon.Model.Tng
{
    public enum RequestType
    {
        GET,
        POST,
        PUT,
        DELETE
    }
}
