/*
 * Key request: a reference string plus the recipients named for it.
 */
using System.Collections.Generic;

namespace LanroRen.Core.Interco;

public sealed record KeyDemand(string Ref, IReadOnlyList<KeyRecipient> Recipients);
