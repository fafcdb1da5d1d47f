// Namespaces that files import with a using directive but that hold no type of this build.
// Declaring them keeps those using directives valid.

// Data helpers (imported by PaintMarkBase.cs and ValidationInfo.cs).
namespace DravoTec.WinForms.Data { }

// Design-time support (imported by DataArray.cs).
namespace DravoTec.WinForms.Designer { }

// Docking support (imported by DockableFrame.cs).
namespace DravoTec.WinForms.Docking { }

// Internal design-time support (imported by Axis.cs).
namespace DravoTec.WinForms.Internal.Design { }

// Plug-ins (imported by CreditsBanner.cs and ChartSurface.cs).
namespace DravoTec.WinForms.Plugs { }

// Internal adornment support (imported by cmd.cs).
namespace DravoTec.WinForms.Adornments.Internal { }
