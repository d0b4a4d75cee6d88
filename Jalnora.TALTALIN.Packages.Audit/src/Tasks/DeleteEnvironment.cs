/*
 * Removes the environment model whose name matches Name from the design model's KB and reports the
 * outcome inside an output section.
 */
#pragma warning disable 1591

namespace Jalnora.TALTALIN.Packages.Audit.Tasks
{
	using System;
	using System.Linq;
	using Jalnora.Architecture.Common.Objects;
	using LanviRa.Utils;
	using Microsoft.Build.Framework;

	public class DeleteEnvironment : global::LanviRa.Utils.Task
	{
		[Required]
		public	String							Name { get; set; }

		public bool								MustExist { get; set; }

		public	override	bool									Execute(KBModel designModel)
		{
			bool	result;

			TALTALINOutput.StartNestedSection("Delete Environment " + Name);
			try
			{
				// The name match ignores case, and only the first match is taken; with no match
				// the result is null.
				KBModel	environmentModel = designModel.KBVersion.Environment.Models.FirstOrDefault(env => string.Equals(env.Name, Name, StringComparison.InvariantCultureIgnoreCase));

				if (environmentModel != null)
				{
					designModel.KB.ModelManager.Delete(environmentModel);
					TALTALINOutput.Message("Environment " + Name + " deleted.");
				}
				else if (MustExist)
				{
					// A missing environment is reported only when MustExist is set; otherwise
					// nothing is logged.
					TALTALINOutput.Error("Environment " + Name + " does not exist.");
				}
			}
			finally
			{
				// The section is closed in finally so it ends even if deletion throws;
				// EndSection's return value becomes the task result.
				result = TALTALINOutput.EndSection();
			}

			return result;
		}
	}
}

#pragma warning restore 1591
