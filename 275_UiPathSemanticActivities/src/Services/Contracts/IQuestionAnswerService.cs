/*
 * Produces a Schema either from a QuestionAnswerRequest or from a source Schema and an array of
 * questions.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IQuestionAnswerService
    {
        Task<Schema> GetSchemaAsync(QuestionAnswerRequest request, CancellationToken token);

        Task<Schema> GetSchemaAsync(Schema source, string[] questions, CancellationToken token);
    }
}
