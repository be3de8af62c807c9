namespace dxfQR.Codes
{
    /// <summary>
    /// Settings that App hands to the window at start-up: the applied settings and, when they came
    /// from -load_settings, the file they were read from.
    /// </summary>
    public static class StartUpObj
    {
        public static SaveData Init_Obj;
        public static string Loaded_File;
    }
}
