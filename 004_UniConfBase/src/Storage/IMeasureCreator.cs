/*
 * Config creator that also carries a flag for deleting data.
 */
namespace DE.Velmerix.UniConf.Base.Storage
{
    public interface IMeasureCreator: IConfigCreator
    {
        bool DeleteData { get; set; }
    }
}
