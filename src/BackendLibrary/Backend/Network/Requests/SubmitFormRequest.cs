using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Body for submit-form: public-id and card-id attributes, then one entered-answer per answered
    /// question of the form.
    /// </summary>
    public class SubmitFormRequest : Request
    {
        private readonly FormCard _formCard;

        public SubmitFormRequest(FormCard formCard) : base("submit-form")
        {
            _formCard = formCard;
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttributeString("public-id", Engine.Instance.Model.PublicId.ToString());
            Writer.WriteAttributeString("card-id", _formCard.Id.ToString());
            Writer.WriteQuestions(_formCard.FormQuestions);
            EndRequest();
        }
    }
}
