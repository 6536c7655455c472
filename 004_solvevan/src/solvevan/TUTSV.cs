/*
 * Loads a named resource as a jagged string array through TUJLib.readResourceStringJag and keeps
 * it in m_sja.
 */
namespace solvevan {

    using global::System;
    using global::System.Diagnostics;
    using global::System.Runtime.InteropServices;

    using global::nsj;


    public class TUTSV : global::nsj.Object {
        // TSV: Tab-Separated-Values
        public string[][] m_sja;

        public TUTSV(string fname) {
            m_sja = TUJLib.readResourceStringJag(fname);
        }
    }

}
