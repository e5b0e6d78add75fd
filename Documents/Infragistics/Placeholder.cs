namespace Infragistics { internal static class Placeholder { } }
