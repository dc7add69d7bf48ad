/*
 * Uses one super-hint charge to find several hidden objects automatically. Execute pauses the game
 * and picks a random subset of the non-null active objects, at most
 * SuperHintNumberOfAffectedObjects of them, with clues sorted last. A coroutine finds them one by
 * one, waiting for each clue's completion signal. HandleObjectPickedUp counts item updates and
 * unpauses and releases once it has seen one per chosen object. The objects list, the count and
 * _waiting are shared between these parts.
 */
using System.Linq;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Model.Player;
using System.Collections.Generic;
using strange.extensions.command.impl;
using UnityEngine;
using System.Collections;
using Alsanor.HiddenGame.Service.Configuration;

public class HOSuperHintCommand : Command
{
    
    [Inject]
    public HOGameModel HOGameModel { get; set; }
    
    [Inject]
    public HOUpdateItemsSignal HOUpdateItemsSignal { get; set; }

    [Inject]
    public HOItemFoundSignal HOItemFoundSignal { get; set; }
    
    [Inject]
    public HOClueFoundCompletedSignal HOClueFoundCompletedSignal { get; set; }
    
    [Inject]
    public Alsanor.HiddenGame.Model.Player.Progress.Player Player { get; set; }

    [Inject]
    public PlaySFXSignal PlaySFXSignal { get; set; }

    [Inject]
    public GenericConfigurationManager GenericConfigurationManager { get; set; }

    public override void Execute ()
    {
        // Returns before Retain, so a paused game or a round with no objects left costs no charge.
        if (HOGameModel.Paused) {
            return;
        }  

        if (!HOGameModel.ActiveObjects.Any ((HOContainer o) => o != null)) {
            return;
        }

        Retain ();

        PlaySFXSignal.Dispatch ("super_hint");

        // The charge is spent only after both early-return checks have passed.
        Player.SuperHintCharge--;

        HOGameModel.Paused = true;

        objects = HOGameModel.ActiveObjects.Where ((HOContainer o) => {
            return o != null;
        }).ToList ();

        // Random removals until the limit holds: with 5 objects and a limit of 3, two random
        // entries are dropped.
        while (objects.Count > GenericConfigurationManager.SuperHintNumberOfAffectedObjects) {
            objects.RemoveAt (Random.Range (0, objects.Count));
        }

        // List.Sort is unstable, so only the clues-last order is kept; the order among other items
        // may change.
        objects.Sort (ObjectComparison);

        // Attached before the coroutine starts, so the update from the first pickup is counted.
        HOUpdateItemsSignal.AddListener (HandleObjectPickedUp);

        Promises.Promise.WithCoroutine<object> (() => PickupRoutine (objects));
    }

    private int ObjectComparison (HOContainer x, HOContainer y)
    {
        // Positive when x is a clue and negative when only y is, which moves clues behind the
        // other objects.
        if (IsClue (x)) {
            return 1;
        }

        if (IsClue (y)) {
            return -1;
        }

        return 0;
    }

    private bool IsClue (HOContainer obj)
    {
        // An object counts as a clue when its Id matches the Id of any entry in HOGameModel.Clues.
        return HOGameModel.Clues
            .Where (c => obj.Id == c.Id)
            .FirstOrDefault () != null;
    }

    IEnumerator PickupRoutine (List<HOContainer> objects)
    {
        for (int i = 0; i < objects.Count; i++) {
            // wait until the object's collider is enabled
            while (!objects[i].Collider.enabled) {
                yield return null;
            }

            // Each object is reported as found with the flag set to true, once its collider is
            // enabled.
            HOItemFoundSignal.Dispatch (objects [i].Id, true);

            if (IsClue (objects [i])) {
                // Set before the listener is added, so the completion handler's false is the only
                // way out of the wait loop.
                _waiting = true;
                HOClueFoundCompletedSignal.AddListener (HandleHOClueFoundCompletedSignal);
                // wait until this clue is removed
                while (_waiting) {
                    yield return null;
                }
                // The game is paused again after the clue, unless this is the last object.
                if (i < objects.Count - 1) {
                    // disable skip button
                    HOGameModel.Paused = true;
                }
            }
            // wait for a bit if this item wasn't the last
            if (i < objects.Count - 1) {
                // A 0.5 second gap between pickups; there is no wait after the last one.
                yield return new WaitForSeconds (0.5f);
            }
        }
    }

    private void HandleHOClueFoundCompletedSignal ()
    {
        // Removes itself so each clue's wait is ended by exactly one completion.
        HOClueFoundCompletedSignal.RemoveListener (HandleHOClueFoundCompletedSignal);
        _waiting = false;
    }

    void HandleObjectPickedUp (HOContainer[] activeObjects)
    {
        // Counts every HOUpdateItems dispatch without checking which object changed; with 3 chosen
        // objects, the third update finishes the command.
        count++;

        if (count >= objects.Count) {
            HOUpdateItemsSignal.RemoveListener (HandleObjectPickedUp);
            HOClueFoundCompletedSignal.RemoveListener (HandleHOClueFoundCompletedSignal);

            // Unpausing here ends the pause started in Execute and renewed after each clue.
            HOGameModel.Paused = false;

            Release ();
        }
    }

    /// <summary>
    /// Set in Execute and read by both the coroutine and HandleObjectPickedUp.
    /// </summary>
    List<HOContainer> objects;
    int count = 0;
    /// <summary>
    /// Set by PickupRoutine while it waits for a clue and cleared by
    /// HandleHOClueFoundCompletedSignal.
    /// </summary>
    bool _waiting = false;

}
