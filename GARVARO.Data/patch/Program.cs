// Build step of GARVARO.Data. System.Data.SQLite.Linq 1.0.115.5, the legacy EF provider, calls
// SQLiteConnection.ParseConnectionString(string, bool, bool), which System.Data.SQLite 2.0.4 has as
// ParseConnectionString(string, bool, bool, bool strict). This writes a copy of the provider that
// references 2.0.4 and passes strict = false on that call.
// Usage: SQLiteLinqPatch <System.Data.SQLite.Linq.dll> <System.Data.SQLite.dll 2.0.4> <output dll>
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

var module = ModuleDefinition.ReadModule(args[0]);
var sqlite = AssemblyDefinition.ReadAssembly(args[1]).Name;
var reference = module.AssemblyReferences.Single(r => r.Name == sqlite.Name);
reference.Version = sqlite.Version;
reference.PublicKeyToken = sqlite.PublicKeyToken;

foreach (var method in module.Types.SelectMany(t => t.Methods).Where(m => m.HasBody))
{
    var il = method.Body.GetILProcessor();
    foreach (var call in method.Body.Instructions.Where(i => i.Operand is MethodReference m
        && m.Name == "ParseConnectionString" && m.Parameters.Count == 3).ToList())
    {
        var old = (MethodReference)call.Operand;
        var parse = new MethodReference(old.Name, old.ReturnType, old.DeclaringType) { HasThis = old.HasThis };
        foreach (var parameter in old.Parameters)
            parse.Parameters.Add(new ParameterDefinition(parameter.ParameterType));
        parse.Parameters.Add(new ParameterDefinition(module.TypeSystem.Boolean));
        il.InsertBefore(call, il.Create(OpCodes.Ldc_I4_0));
        call.Operand = parse;
        System.Console.WriteLine("Patched the call in " + method.FullName);
    }
}
module.Write(args[2]);
