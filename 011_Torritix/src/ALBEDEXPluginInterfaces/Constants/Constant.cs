namespace ALBEDEXPluginInterfaces.Constants
{
    class Constant
    {
        internal const string DefaultAppName = "Torritix Help & Support";
    }
}
