/*
 * Declares an empty class with no fields, properties or methods.
 */
using UnityEngine;
using Ixvirex;

public class GAIHandler{
}
