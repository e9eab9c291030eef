/*
 * Command line, working directory, wait time, visibility flag and comment for secondary
 * processing.
 */
namespace DE.Velmerix.UniConf.Base.Model
{
    public interface ISecondaryProcessing
    {
        bool Visible { get; set; }
        string CmdLine { get; set; }
        string Comment { get; set; }
        string WorkDir { get; set; }
        uint WaitTime { get; set; }
    }
}
