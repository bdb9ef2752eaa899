/*
 * Sequential-layout wrapper exposing a read-only 64-bit id, passed to spawn calls.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct PrefabAsset
{
    UInt64 m_uuid;

    public UInt64 uuid { get { return m_uuid; } }
}
