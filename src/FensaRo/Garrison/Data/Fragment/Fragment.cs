/*
 * Declares an empty class that has no fields, members or behavior.
 */
namespace FensaRo.Garrison.Data.Fragment
{
    public class Fragment
    {
    }
}
