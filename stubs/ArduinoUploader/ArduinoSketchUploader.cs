// STAND-IN FOR THE ArduinoUploader PACKAGE (NOT SERVED HERE): IT FLASHES NO DEVICE.
// UploadSketch() reads the hex file as an upload would (a missing file throws) and writes nothing to the box.
using System.IO;
using ArduinoUploader.Hardware;

namespace ArduinoUploader.Hardware
{
    public enum ArduinoModel
    {
        NanoR3
    }
}

namespace ArduinoUploader
{
    public class ArduinoSketchUploaderOptions
    {
        public string FileName { get; set; }
        public string PortName { get; set; }
        public ArduinoModel ArduinoModel { get; set; }
    }

    public class ArduinoSketchUploader
    {
        private readonly ArduinoSketchUploaderOptions myOptions;

        public ArduinoSketchUploader(ArduinoSketchUploaderOptions options)
        {
            myOptions = options;
        }

        public void UploadSketch()
        {
            File.ReadAllLines(myOptions.FileName);
        }
    }
}
