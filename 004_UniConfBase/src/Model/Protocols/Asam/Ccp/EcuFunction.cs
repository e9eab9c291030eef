/*
 * ECU function that holds a list of sub-functions, whose names are unique among its direct
 * children. Callers read the list through SubFunctions and change it only through AddSubFunction
 * and RemoveSubFunction.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp
{

    public class EcuFunction : AbstractSeries
    {
        private Collection<EcuFunction> subFunctions;

        public EcuFunction()
        {
            subFunctions = new Collection<EcuFunction>();
        }

        public ReadOnlyCollection<EcuFunction> SubFunctions
        {
            get
            {
                // A new read-only wrapper is made on each read. It is a live view over the inner
                // collection, not a snapshot.
                return new ReadOnlyCollection<EcuFunction>(subFunctions);
            }
        }

        public void AddSubFunction(EcuFunction subFunction)
        {
            if (subFunction == null)
            {
                throw new System.ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }
            foreach (EcuFunction ecuFunction in subFunctions)
            {
                // Names are checked only against direct children, so deeper levels of
                // sub-functions may repeat a name.
                if (ecuFunction.Name == subFunction.Name)
                {
                    ParameterInfo[] parameters = System.Reflection.MethodBase.GetCurrentMethod().GetParameters();
                    throw new System.ArgumentException(Resources.ArgumentExceptionAdd, parameters[0].Name);
                }
            }
            subFunctions.Add(subFunction);
        }
        public bool RemoveSubFunction(EcuFunction subFunction)
        {
            if (subFunction == null)
            {
                throw new System.ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }
            // Returns false when subFunction is not in the list. Nothing else changes.
            return subFunctions.Remove(subFunction);
        }
    }
}
