using System.IO;
using System.Xml.Serialization;

namespace dxfQR.Codes
{
    /// <summary>
    /// Every setting of the window and the command line, kept in a .dat file as XML.
    /// Sizes are kept as the text that was typed.
    /// </summary>
    public class SaveData
    {
        public int qr_config_version;
        public string qr_config_version_tips = "";
        public string qr_config_error_correction_level_name = "";
        public int qr_config_error_correction_level_correction;
        public string qr_config_input_text = "";

        public bool outputs_image_enable;
        public string outputs_image_width = "";
        public string outputs_image_file = "";

        public bool outputs_dxf_enable;
        public string outputs_dxf_width = "";
        public string outputs_dxf_units = "";
        public Outputs_DXF.CellType outputs_dxf_cell_type;
        public string outputs_dxf_file = "";

        public static void Save(string path, SaveData data)
        {
            using (StreamWriter sw = new StreamWriter(path))
            {
                new XmlSerializer(typeof(SaveData)).Serialize(sw, data);
            }
        }

        /// <summary>
        /// Throws when the file is missing or is not a saved SaveData.
        /// </summary>
        public static SaveData Load(string path)
        {
            using (StreamReader sr = new StreamReader(path))
            {
                return (SaveData)new XmlSerializer(typeof(SaveData)).Deserialize(sr);
            }
        }
    }
}
