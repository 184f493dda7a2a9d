// Stands in for Android's file access: off a phone, MAUI's FileResult can't open what it points to
// (its platform reader is internal and throws). The picked file is handed over as a FileResult
// subclass, made once at run time, whose reader opens the file from disk.
using System.Reflection;
using System.Reflection.Emit;
using Microsoft.Maui.Storage;

namespace PELRAFEN.Device
{
    public static class Archivos
    {
        private static readonly Lazy<Type> Tipo = new(CrearTipo);

        public static FileResult Crear(string ruta, string tipoContenido) => (FileResult)Activator.CreateInstance(Tipo.Value, ruta, tipoContenido)!;

        public static Task<Stream> Abrir(string ruta) => Task.FromResult<Stream>(File.OpenRead(ruta));

        private static Type CrearTipo()
        {
            var ensamblado = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("ArchivosDelTelefono"), AssemblyBuilderAccess.Run);
            ensamblado.SetCustomAttribute(new CustomAttributeBuilder(
                typeof(System.Runtime.CompilerServices.IgnoresAccessChecksToAttribute).GetConstructor(new[] { typeof(string) })!,
                new object[] { "Microsoft.Maui.Essentials" }));
            var tipo = ensamblado.DefineDynamicModule("ArchivosDelTelefono")
                .DefineType("ArchivoDelTelefono", TypeAttributes.Public | TypeAttributes.Class, typeof(FileResult));

            var parametros = new[] { typeof(string), typeof(string) };
            var il = tipo.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, parametros).GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldarg_2);
            il.Emit(OpCodes.Call, typeof(FileResult).GetConstructor(parametros)!);
            il.Emit(OpCodes.Ret);

            var lector = typeof(FileBase).GetMethod("PlatformOpenReadAsync", BindingFlags.NonPublic | BindingFlags.Instance)!;
            var metodo = tipo.DefineMethod(lector.Name, MethodAttributes.Assembly | MethodAttributes.Virtual | MethodAttributes.HideBySig, typeof(Task<Stream>), Type.EmptyTypes);
            il = metodo.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, typeof(FileBase).GetProperty(nameof(FileBase.FullPath))!.GetGetMethod()!);
            il.Emit(OpCodes.Call, typeof(Archivos).GetMethod(nameof(Abrir))!);
            il.Emit(OpCodes.Ret);
            tipo.DefineMethodOverride(metodo, lector);
            return tipo.CreateType();
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>Lets the run-time made type above override the internal reader.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class IgnoresAccessChecksToAttribute : Attribute
    {
        public IgnoresAccessChecksToAttribute(string assemblyName) => AssemblyName = assemblyName;
        public string AssemblyName { get; }
    }
}
