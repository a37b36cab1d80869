// Namespaces that the workflow files name only in their using lines; no type of theirs is used.
namespace MicroObject__KO { }
namespace TelleRa.Workflow { }
namespace TelleRa.Workflow.DateTimeOperationTypes { }
namespace TelleRa.WorkflowBuiltIns.BuiltInFunction_Uniques { }
namespace TelleRa.DotNet.Workflow.Built_In_Functions { }
namespace TelleRa.DotNet.Struct { }
namespace TelleRa.DotNet.Runtime { }
namespace TelleRa.DotNet.Data { }
namespace TelleRa.DotNet.SourceControl { }
namespace TelleRa.DotNet.Library.My.Resources { }
namespace TelleRa.DotNet.Authoring.Steps { }
