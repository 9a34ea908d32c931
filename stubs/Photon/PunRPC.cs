// Plain stand-in for Photon PUN classic 1.x's PunRPC attribute.
using System;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}
