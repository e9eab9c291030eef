/*
 * Groups an id, group, shot type and name into one internal record with settable properties.
 */
namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig
{
  internal class SingleShotParam
  {
    internal SingleShotParam() { }
    internal byte Id { get; set; }
    internal byte Group { get; set; }
    internal byte ShotType { get; set; }
    internal string Name { get; set; }
  }
}
