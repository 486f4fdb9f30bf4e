/*
 * Drives an equation-editor engine to translate one equation from an input object into an output
 * object. The constructor initializes the engine and throws if that fails. The public Convert
 * stores both objects in fields, and the private Convert then reads the input, resets the engine,
 * selects the output translator, converts into a text buffer and passes the result to the output.
 * Dispose deinitializes the engine at most once.
 */
using System;
using System.Text;

namespace CaldeDor.Prototype.Library.MathType
{
    /// <summary>
    /// Run MathType conversion
    /// </summary>
    public class EquationConverter : IDisposable
    {
        //Types
        private EquationInput ei;
        private EquationOutput eo;
        /// <summary>
        /// One engine instance serves every conversion made by this converter.
        /// </summary>
        private readonly MathTypeInstance mi;
        private bool disposed;
        #region Constuctor and Destructor
        /// <summary>
        /// Constructor
        /// </summary>
        public EquationConverter()
        {
            mi = new MathTypeInstance();
            if (!mi.Init())
            {
                throw new ApplicationException("Equation Converter Init Failed");
            }
        }
        
        /// <summary>
        /// Destructor
        /// </summary>
        ~EquationConverter()
        {
            Dispose(false);
        }

        #endregion
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Free Native Resources
        /// </summary>
        /// <param name="disposing"></param>
        public void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    //Dispose managed resources
                    mi.DeInit();
                }

                disposed = true;
            }
        }
        #endregion 
        /// <summary>
        /// Call mathtype to convert the input type eg mtef to the output type eg omml or mml
        /// </summary>
        /// <param name="ei">Input</param>
        /// <param name="eo">Output</param>
        /// <returns></returns>
        public bool Convert(EquationInput ei, EquationOutput eo)
        {
            // The private Convert reads its arguments from these fields, so they must be set
            // before it runs.
            this.ei = ei;
            this.eo = eo;
            return Convert();
        }

        public void CloseMathtype()
        {
            mi.DeInit();
            MathTypeInstance.StopMathType();
        }

        private bool Convert()
        {
            if (!ei.Get()) return false;

            if (!ei.GetMTEF()) return false;

            try
            {
                // The engine is reset before each translator is set, so each conversion starts
                // from a reset state.
                if (mi.Reset() && mi.SetTranslator(eo.OutTranslator))
                {
                    // The buffer's capacity of 5000 is passed as the size limit for the converted
                    // text.
                    StringBuilder sb = new StringBuilder(5000);

                    if (mi.ConvertEquation(ei.Type, ei.Format, ei.MTEF, ei.MTEFLength,
                            eo.Type, eo.Format,
                            sb, sb.Capacity, eo.FileName))
                    {
                        eo.Equation = sb.ToString();
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                // Any exception from the engine calls is reported as false, the same as a failed
                // step.
                return false;
            }

            // The output gets the equation only after a successful conversion, and its Put result
            // decides the return value.
            if (!eo.Put()) return false;

            return true;
        }
    }
}
