/*
 * Interface type that adds nothing to the inherited id, name and comment fields.
 */
namespace DE.Velmerix.UniConf.Base.Interfaces
{
    public class DigitalIO : AbstractInterface
    {
        public DigitalIO()
        {
        }
    }
}
