/*
 * Callback type receiving a knowledgebase model, a flag for whether the audit data store was
 * created, and the activity-log role.
 */
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.TALTALIN.Packages.Audit
{
	public delegate void AfterKbActivityLogRoleSet(KBModel model, bool auditDataStoreCreated, ActivityLogKnowledgebaseRole role);
}
