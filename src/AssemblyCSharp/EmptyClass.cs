/*
 * Declares a class with no fields, methods or base type beyond object.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class EmptyClass
    {

    }
}
