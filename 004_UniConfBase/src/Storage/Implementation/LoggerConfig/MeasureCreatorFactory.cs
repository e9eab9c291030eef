/*
 * Registry of IMeasureCreator creators through the generic factory's static Get and Register.
 */
namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig
{
    public sealed class MeasureCreatorFactory : LoggerConfigCreatorFactory<IMeasureCreator>
    {
        internal MeasureCreatorFactory() : base()
        { }
    }
}
