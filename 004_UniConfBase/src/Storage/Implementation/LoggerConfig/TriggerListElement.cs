/*
 * Holds a negation flag and two integer values, Op and Operand, as plain read-write properties;
 * only this assembly can create instances.
 */
namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig
{
    class TriggerListElement
    {
        private bool negation;
        private int operand;
        private int op;

        internal TriggerListElement()
        {
        }

        public bool Negation { get => this.negation; set => this.negation = value; }
        public int Op { get => this.op; set => this.op = value; }
        public int Operand { get => this.operand; set => this.operand = value; }
    }
}
