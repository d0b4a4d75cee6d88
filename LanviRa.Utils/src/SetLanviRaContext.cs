/*
 * Task whose model step does no work and always reports success.
 */
using System;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;
using Jalnora.Architecture.Common.Services;
using Jalnora.MsBuild.Common;


namespace LanviRa.Utils {
    public class SetLanviRaContext : Task {

        public override bool Execute(KBModel model)
        {
            // Success is reported even when the model is null because no knowledge base is open.
            return true;
        }
    }
}
