using System.Data.Objects.DataClasses;

// Marks the assembly's entity classes as mapped by their Edm attributes.
[assembly: EdmSchemaAttribute()]
