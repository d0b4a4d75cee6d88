/*
 * Looks up translations of messages for a model in the translation cache, keyed by the model's
 * knowledge base, the model id and the language set on that knowledge base.
 */
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.Common.Properties;

namespace LanviRa.Utils
{
	public class Translate
	{
		KBModel model;

		Jalnora.Architecture.Common.Objects.KnowledgeBase KnowledgeBase
		{
			get
			{
				return model.KB;
			}
		}

		public Translate(KBModel model)
		{
			this.model = model;
		}

		public LanguageReference KBLanguageReference
		{
			get
			{
				return KBLanguageProperty.Instance.GetValue(KnowledgeBase.Properties);
			}
		}

		public int KBLanguageId
		{
			get
			{
				LanguageReference kbLangTransRef = KBLanguageReference;
				// Falls back to id 1 when the knowledge base has no language set.
				return kbLangTransRef == null ? 1 : kbLangTransRef.ObjKey.Id;
			}
		}

		public string GetTranslation(string message)
		{
			string translation = TranslationCache.GetTranslationFor(KnowledgeBase, model.Id, KBLanguageId, message);
			// Returns the message unchanged when the cache has no translation for it.
			return translation != null ? translation : message;
		}
	}
}
