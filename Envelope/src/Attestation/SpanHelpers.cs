/*
 * Reinterprets memory without copying: CastToSpan views a value as length elements of another
 * type, and GetRefAt returns a reference at an index in that view.
 */
using System;
using System.Buffers.Text;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Attestation;

internal sealed class SpanHelpers
{
    internal static ReadOnlySpan<TTo> CastToSpan<TFrom, TTo>(in TFrom buffer, int length) => MemoryMarshal.CreateReadOnlySpan(
        ref Unsafe.As<TFrom, TTo>(ref Unsafe.AsRef(in buffer)),
        length);

    internal static ref TTo GetRefAt<TFrom, TTo>(ref TFrom source, int index) => ref Unsafe.Add(ref Unsafe.As<TFrom, TTo>(ref source), index);
}
