/*
 * Holds one recorded parse problem as a read-only record of its message, source file and line;
 * only code inside the assembly can create one, and callers can only read it.
 */
namespace DE.Velmerix.Parser.A2L
{
    public class A2LError
    {
        #region Fields

        private string error;
        private string file;
        /// <summary>
        /// The line comes from the token or node that raised the problem, and AddError narrows it
        /// to uint for the error event.
        /// </summary>
        private ulong line;

        #endregion Fields

        #region Constructors

        internal A2LError(ulong line, string file, string error)
        {
            this.error = error;
            this.file = file;
            this.line = line;
        }

        #endregion Constructors

        #region Properties

        public string Error
        {
            get { return this.error; }
        }
        public string File
        {
            get { return this.file; }
        }
        public ulong Line
        {
            get { return this.line; }
        }

        #endregion Properties
    }
}
