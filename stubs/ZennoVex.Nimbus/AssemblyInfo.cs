// Stand-in part of the ZennoVex.Nimbus driver framework: both drivers override its internal
// members, so it grants them its internals.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Torvitec.GuidedElectronicsUnit")]
[assembly: InternalsVisibleTo("Syrario.eDigital")]
