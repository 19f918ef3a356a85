/*
 * Shares static save-storage settings: the save device, file name and container name.
 */
using EasyStorage;

namespace SimpleGame
{
    public class Global
    {
        public static IAsyncSaveDevice SaveDevice;  // EasyStorage SaveDevice
        public static string fileName_options = "BeerPongSave";
        public static string containerName = "BeerPong2";
    }
}
