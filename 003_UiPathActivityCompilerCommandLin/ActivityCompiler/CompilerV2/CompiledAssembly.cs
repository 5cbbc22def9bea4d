namespace UiPath.ActivityCompiler.CompilerV2
{
    /// <summary>An assembly built in memory, with the file it is to be written to.</summary>
    public class CompiledAssembly
    {
        public CompiledAssembly(string assemblyFilePath, byte[] image, byte[] pdb)
        {
            AssemblyFilePath = assemblyFilePath;
            Image = image;
            Pdb = pdb;
        }

        public string AssemblyFilePath { get; }
        public byte[] Image { get; }

        /// <summary>The debug symbols, written beside the assembly; none unless sources are compiled debuggable.</summary>
        public byte[] Pdb { get; }
    }
}
