/*
 * Keeps a thread-safe map from shell-issued ids to panel cards and registers each card's text
 * through the shell proxy. When the shell asks for a card by id, it runs that card's action.
 * AddCard validates the card, registers it remotely and then stores it locally. ExecuteCardAction
 * and RemoveCard only look at that local map, so a card is known only after its registration call
 * has returned.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using UiPath.Studio.Activities.Api.AiRobot;
using UiPath.Studio.Plugin.Workflow.Contracts.AiRobot;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Project.Client.Ipc.Services;
using UiPath.Shared;
using Void = UiPath.Studio.Plugin.Workflow.Contracts.Services.Void;

namespace UiPath.Studio.WebViewPanels.Services
{
    public class AutopilotPanelApiProjectEndpoint : TwoWayProjectEndpointBase<IAutopilotPanelApiShellEndpoint>, IAutopilotPanelApiProjectEndpoint, IAutopilotPanel
    {
        private readonly ConcurrentDictionary<string, AutopilotPanelCard> _cards = new();

        public Task<string> AddCard(AutopilotPanelCard card)
            => AddCard(card, false);

        public async Task<string> AddCard(AutopilotPanelCard card, bool linkedToCurrentWorkflow)
        {
            // A card must have both an Action and an ActionDisplayName, or neither of them.
            ValidateCard(card);

            var id = await _proxy.RegisterCard(card.Title, card.Description, card.ActionDisplayName, linkedToCurrentWorkflow);
            // The id comes from the shell. If that id is already in the map, the card is not
            // stored and the call throws.
            if (!_cards.TryAdd(id, card))
            {
                throw new InvalidOperationException($"Card with id {id} already exists");
            }
            return id;
        }

        public async Task<Void> ExecuteCardAction(string cardId)
        {
            if (_cards.TryGetValue(cardId, out var card))
            {
                if (card.Action is null)
                {
                    throw new InvalidOperationException($"Card with id {cardId} does not have an action");
                }

                // Any exception thrown by the action reaches the caller.
                await card.Action();
            }
            else
            {
                throw new InvalidOperationException($"Card with id {cardId} not found");
            }

            // Void is the contracts' Void type, giving the async call a result to return.
            return new Void();
        }

        public async Task<bool> RemoveCard(string cardId)
        {
            // The shell is asked to remove a card only if it was in the local map. An unknown id
            // returns false without any remote call.
            if (_cards.TryRemove(cardId, out _))
            {
                await _proxy.RemoveCard(cardId);
                return true;
            }
            return false;
        }

        private void ValidateCard(AutopilotPanelCard card)
        {
            if (card.Action is null && !StringMethods.IsNullOrEmpty(card.ActionDisplayName))
            {
                throw new ArgumentException("Action must be provided if ActionDisplayName is provided", nameof(card));
            }

            if (card.Action is not null && StringMethods.IsNullOrEmpty(card.ActionDisplayName))
            {
                throw new ArgumentException("ActionDisplayName must be provided if Action is provided", nameof(card));
            }
        }
    }
}
