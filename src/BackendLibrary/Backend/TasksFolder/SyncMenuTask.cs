/*
 * Fetches the menu from the server and merges it into the shared model, unless the user is on a
 * delivery screen or has items in the cart. ExecuteTask checks that guard, builds and posts a
 * sync-menu request, then checks the guard again before applying the response, because the screen
 * or cart can change during the blocking network call. The response is applied under Model.Lock:
 * plain fields are copied, question lists are sorted and applied, and then the item and category
 * deltas are merged. A skipped sync sets WaitingForUpdateMenu to true, and a completed one clears
 * it, calls NotifyOnMenuUpdated and hides the loading indicator.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.LogFolder;
using System.Linq;

namespace BackendLibrary.Backend.TasksFolder
{
    public class SyncMenuTask : Task
    {
        public SyncMenuTask(bool isNecessaryTask = false) : base("SyncMenuTask", isNecessaryTask)
        {
        }

        public override void ExecuteTask()
        {
            // The sync is skipped on any of the five delivery screens, or when a menu exists and
            // its cart is not empty. The null check short-circuits, so GetCartItems is never
            // called on a missing menu.
            if (LpBackend.Instance.CurrentScreenType == ApplicationScreenType.DeliveryCartScreen ||
                LpBackend.Instance.CurrentScreenType == ApplicationScreenType.DeliveryFormScreen ||
                LpBackend.Instance.CurrentScreenType == ApplicationScreenType.DeliveryOrMenuScreen ||
                LpBackend.Instance.CurrentScreenType == ApplicationScreenType.DeliveryCategoryScreen ||
                LpBackend.Instance.CurrentScreenType == ApplicationScreenType.DeliveryMenuItemScreen ||

                (Engine.Instance.Model.Menu != null && Engine.Instance.Model.Menu.GetCartItems().Count != 0))
            {
                LpLogger.LOG_I("SyncMenu canselled because of user is ordeding delivery right now");

                // This marks the menu update as deferred. Only a completed sync resets the flag to
                // false.
                Engine.Instance.WaitingForUpdateMenu = true;
                return;
            }

            SyncMenuRequest syncMenuRequest = new SyncMenuRequest();
            string syncMenuRequestAsString = syncMenuRequest.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(syncMenuRequestAsString))
            {
                // An empty or whitespace request is never sent. The exception ends the task before
                // any network call.
                throw new LpEmptyRequestException();
            }

            // Necessary tasks are sent with priority 3 and all others with priority 1. The value
            // goes straight to SendPostRequest.
            int requestPriority = IsNecessaryTask
                ? 3
                : 1;

            // Reading .Result blocks this thread until the post completes, so the screen and cart
            // may have changed by the time it returns.
            string syncMenuResponseAsString = ServerRequester.SendPostRequest(syncMenuRequestAsString,
                "sync-menu", requestPriority).Result;
            if (string.IsNullOrWhiteSpace(syncMenuResponseAsString))
            {
                throw new LpNoResponseException();
            }
            SyncMenuResponse syncMenuResponse = new SyncMenuResponse(syncMenuResponseAsString);

            // The same guard is checked again after the wait. If it now holds, the fetched
            // response is dropped without being applied, and the menu stays marked as waiting.
            if (LpBackend.Instance.CurrentScreenType == ApplicationScreenType.DeliveryCartScreen ||
                LpBackend.Instance.CurrentScreenType == ApplicationScreenType.DeliveryFormScreen ||
                LpBackend.Instance.CurrentScreenType == ApplicationScreenType.DeliveryOrMenuScreen ||
                LpBackend.Instance.CurrentScreenType == ApplicationScreenType.DeliveryCategoryScreen ||
                LpBackend.Instance.CurrentScreenType == ApplicationScreenType.DeliveryMenuItemScreen ||

                (Engine.Instance.Model.Menu != null && Engine.Instance.Model.Menu.GetCartItems().Count != 0))
            {
                LpLogger.LOG_I("SyncMenu applying canselled because of user is ordeding delivery right now");
                Engine.Instance.WaitingForUpdateMenu = true;
                return;
            }

            // Applying the response and scheduling the save happen under one hold of Model.Lock.
            // ApplyResponseToModel takes the same lock again, and since a C# lock is reentrant on
            // the owning thread, this nested take does not block.
            lock (Model.Lock)
            {
                ApplyResponseToModel(syncMenuResponse);
                Engine.ScheduleSaveModelImmediately();
            }

            Engine.Instance.WaitingForUpdateMenu = false;
            LpBackend.Instance.NotifyOnMenuUpdated();
            LpBackend.Instance.Frontend.HideLoadingIndicator();
        }

        private void ApplyResponseToModel(SyncMenuResponse response)
        {
            if (Engine.Instance.Model.Menu == null)
            {
                // A placeholder menu is built with zero and nulls, and the assignments below fill
                // it in. Its item and category lists stay null until ApplyMenuItems and
                // ApplyCategories create them.
                Engine.Instance.Model.Menu = new Menu(0, null, null, null, null, null, null);
            }

            Engine.Instance.Model.Menu.Header = response.Menu.Header;
            Engine.Instance.Model.Menu.Version = response.Menu.Version;
            Engine.Instance.Model.Menu.MenuScreenText = response.Menu.MenuScreenText;
            Engine.Instance.Model.Menu.DeliveryFormText = response.Menu.DeliveryFormText;
            Engine.Instance.Model.Menu.PickUpFormText = response.Menu.PickUpFormText;
            // The response's own question list is sorted in place by priority before it is handed
            // to the menu. The pick-up list below is handled the same way.
            response.Menu.DeliveryQuestions.Sort(ModelFolder.Questions.Question.PriorityComparator);
            Engine.Instance.Model.Menu.ApplyDeliveryQuestions(response.Menu.DeliveryQuestions);
            response.Menu.PickUpFormQuestions.Sort(ModelFolder.Questions.Question.PriorityComparator);
            Engine.Instance.Model.Menu.ApplyPickUpQuestions(response.Menu.PickUpFormQuestions);
            Engine.Instance.Model.Menu.MinimalDeliveryOrderAmount = response.Menu.MinimalDeliveryOrderAmount;
            Engine.Instance.Model.Menu.DeliveryWorkingHoursText = response.Menu.DeliveryWorkingHoursText;
            Engine.Instance.Model.Menu.DeliveryWorkingHours = response.Menu.DeliveryWorkingHours;
            Engine.Instance.Model.Menu.OrderingOutsideWorkingHoursEnabled =
                response.Menu.OrderingOutsideWorkingHoursEnabled;
            Engine.Instance.Model.Menu.ZipCodes = response.Menu.ZipCodes;
            Engine.Instance.Model.Menu.DeliveryPriceAmount = response.Menu.DeliveryPriceAmount;
            Engine.Instance.Model.Menu.DeliveryPriceFreeAfterAmount = response.Menu.DeliveryPriceFreeAfterAmount;
            Engine.Instance.Model.Menu.DeliveryEula = response.Menu.DeliveryEula;

            lock (Model.Lock)
            {
                ApplyMenuItems(response, Engine.Instance.Model.Menu);
                ApplyCategories(response, Engine.Instance.Model.Menu);
            }

            // This runs after the questions, items and categories have been applied, so it works
            // on the freshly merged menu.
            Engine.Instance.Model.Menu.ApplyAnswersFromModelQuestions();
            Engine.Instance.Model.Menu.Icon = response.Menu.Icon;
            Engine.Instance.Model.Menu.MenuViewType = response.Menu.MenuViewType;
            Engine.Instance.Model.Menu.PaymentOptions = response.Menu.PaymentOptions;
            Engine.Instance.Model.Menu.Commission = response.Menu.Commission;
            Engine.Instance.Model.Menu.DetailsButtonName = response.Menu.DetailsButtonName;
            Engine.Instance.Model.Menu.DetailsText = response.Menu.DetailsText;
        }

        /// <summary>
        /// Removals are applied before additions, and additions before updates. A removal applies
        /// only when an item with the same Id and Version exists, an addition is skipped when one
        /// already exists, and an update needs only a matching Id. For example, with a local item
        /// of id 7 at version 2, a removal of 7 v1 is ignored, an addition of 7 v2 is skipped, and
        /// an addition of 7 v3 goes to AddMenuItem.
        /// </summary>
        private void ApplyMenuItems(SyncMenuResponse response, Menu menu)
        {
            LpLogger.LOG_D("Applying menu items to menu");

            if (menu.MenuItems == null)
            {
                menu.MenuItems = new System.Collections.Generic.List<MenuCard>();
            }

            //MenuItemsToRemove
            foreach (MenuCard menuItem in response.MenuItemsToRemove)
            {
                // Engine.Instance.Model.Menu is the same object passed in as menu by
                // ApplyResponseToModel, so this checks the list that is being changed.
                if (!Engine.Instance.Model.Menu.MenuItems.Any(
                    card => card.Id == menuItem.Id && card.Version == menuItem.Version)) continue;
                menu.RemoveMenuItem(menuItem);
            }

            //MenuItemsToAdd
            foreach (MenuCard menuItem in response.MenuItemsToAdd)
            {
                if (Engine.Instance.Model.Menu.MenuItems.Any(
                    card => card.Id == menuItem.Id && card.Version == menuItem.Version)) continue;
                menu.AddMenuItem(menuItem);
            }

            //MenuItemsToUpdate
            foreach (MenuCard menuItem in response.MenuItemsToUpdate)
            {
                // All returns true when no local item has this Id, including when the list is
                // empty, so the update is skipped.
                if (Engine.Instance.Model.Menu.MenuItems.All(card => card.Id != menuItem.Id)) continue;
                menu.UpdateMenuItem(menuItem);
            }
        }

        /// <summary>
        /// Categories are merged by the same remove, add and update rules as menu items, and
        /// SortCategories then reorders the merged list.
        /// </summary>
        private static void ApplyCategories(SyncMenuResponse response, Menu menu)
        {
            LpLogger.LOG_D("Applying categories to menu");
            if (menu.Categories == null)
            {
                menu.Categories = new System.Collections.Generic.List<MenuCategory>();
            }

            //CategoriesToRemove
            foreach (MenuCategory category in response.CategoriesToRemove)
            {
                if (!Engine.Instance.Model.Menu.Categories.Any(
                    c => c.Id == category.Id && c.Version == category.Version)) continue;
                menu.RemoveCategory(category);
            }

            //CategoriesToAdd
            foreach (MenuCategory category in response.CategoriesToAdd)
            {
                if (Engine.Instance.Model.Menu.Categories.Any(
                    c => c.Id == category.Id && c.Version == category.Version)) continue;
                menu.AddCategory(category);
            }

            //CategoriesToUpdate
            foreach (MenuCategory category in response.CategoriesToUpdate)
            {
                if (Engine.Instance.Model.Menu.Categories.All(c => c.Id != category.Id)) continue;
                menu.UpdateCategory(category);
            }

            //Sort
            menu.SortCategories();
        }
    }
}
