/*
 * Declares an empty static class in the Ixvirex namespace with no members.
 */
using UnityEngine;

namespace Ixvirex
{
    public static class PropertyManager
    {}
}
