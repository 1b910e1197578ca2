/*
 * Shows a scrolling credits text: LoadState fills the version number into a rich-text template,
 * and Update moves a ScrollRect from top to bottom at a speed the player can boost. OnWillOpen
 * puts the scroller back at the top, OnOpen arms scrolling, and Update counts an optional delay
 * before starting. Update also steps a ProcThread sequence that fades out the current music and
 * then plays the credits track, while OnWillClose stops scrolling and fades the music out. No
 * position is remembered: SerialiseState returns empty and LoadState always selects the NavBar
 * back button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Credit screen
/// </summary>
public class CreditsScreen : MenuScreen1P
{
    /// <summary>
    /// Unity rich-text template with a single {0} placeholder, filled with Version.shortVersion in
    /// LoadState; doubled quotes inside the verbatim parts become literal quote marks, so any brace
    /// added here must be doubled or string.Format will throw.
    /// </summary>
    private const string contentTxtFormat = "<size=50><b>"+@"Kick Off Revival
v{0}
"+"</b></size>"+@"

<size=60><b>"+@"CREDITS
"+"</b></size>"+@"

<size=30><b>"+@"GAMEPLAY PROGRAMMING
GAME DESIGN
PRODUCTION
TOOLS"+"</b></size>"+@"
Alex MARLOW



<size=30><b>"+@"ADDITIONAL GAMEPLAY PROGRAMMING
GAME MODES
GUI
PLATFORM PORTS"+"</b></size>"+@"
Remi TALBOT – <i>Quarry Works</i>



<size=30><b>"+@"CONTINUING DEVELOPMENT"+"</b></size>"+@"
Remi TALBOT
Alex MARLOW



<size=30><b>"+@"NETWORK PROGRAMMING
PlayStation™Network INTEGRATION"+"</b></size>"+@"
Paul VERNAY  – <i>Netwave</i>
Luc MARAIS – <i>Netwave</i>



<size=30><b>"+@"ADDITIONAL PROGRAMMING"+"</b></size>"+@"
Hugo LEMAIRE



<size=30><b>"+@"ART DIRECTION
MODELLING
TEXTURES"+"</b></size>"+@"
Ian FOSTER



<size=30><b>"+@"ANIMATION"+"</b></size>"+@"
Sam HOLLIS - <i>Moveworks</i>
Noel GARNIER



<size=30><b>"+@"PLAYER MODELS"+"</b></size>"+@"
Sam HOLLIS - <i>Moveworks</i>



<size=30><b>"+@"SFX & MUSIC"+"</b></size>"+@"
Ray PEMBERTON
Alex MARLOW



<size=30><b>"+@"THEME TUNE ""Away Supporter"""+"</b></size>"+@"
Written by Alex Marlow copyright © 1996 All Rights Reserved
Arranged and produced by Ray Pemberton



<size=30><b>"+@"TESTERS"+"</b></size>"+@"
Max GREY
Marco FERRI
Luca BASSO



<size=30><b>"+@"QA & SUPPORT"+"</b></size>"+@"
Yves MOREL
Claire DUVAL
QA Partners team


<size=30><b>"+@"DATABASE"+"</b></size>"+@"
Owen PRICE - ArcadeVault



<size=30><b>"+@"Twitch"+"</b></size>"+@"
Thanks to all who visit Alex's daily stream (from 8:30PM CET Daily and other times too)
stream.example/creator



<size=30><b>"+@"TWITCH FRIENDS (Current)"+"</b></size>"+@"
Neil Ashby (nash) : fan_01 : fan_02 : fan_03 : fan_04 : fan_05 : fan_06 : fan_07 : fan_08 : fan_09 : fan_10 : fan_11 : fan_12 : fan_13 : fan_14 : fan_15 : fan_16 : fan_17 : fan_18 : fan_19

<size=30><b>"+@"TWITCH FRIENDS (MIA)"+"</b></size>"+@"
fan_20 : fan_21 : fan_22 : fan_23 : fan_24 : fan_25 : fan_26 : fan_27 : fan_28 : fan_29 : fan_30 : fan_31




<size=30>"+@"A game produced & published by <b>NORTHGATE GAMES</b>:"+"</size>"+@"

<i>Brand Manager</i>
Eric VALLON


<i>Communication Manager</i>
Sophie RENARD


<i>CEO</i>
Marc DELORME


<i>Press relation</i>
Brightline PR
Dan MERCER
Jade HOLT




<size=30>"+@"A retail version published by <b>RIVERSIDE PUBLISHING</b>:"+"</size>"+@"
BERNARD Theo


<i>Logistic Director</i>
FONTAINE Gilles


<i>Key Account Manager</i>
LAMBERT Cedric


<i>Project Manager</i>
PERRIN Agathe


<i>Communication Manager</i>
ROUSSEL Denis


<i>Retail Director</i>
CARON Fabien


<i>Graphic Studio Manager</i>
LEROY Ines


<i>Marketing Manager</i>
GUERIN Basile




<size=30>"+@"STEAM EDITION published by <b>Lakeside Media</b> & <b>Pinewood</b>:"+"</size>"+@"


<i>CEO</i>
MOREAU Alain


<b>"+@"Distribution Team"+"</b>"+@"

<i>Key Account Manager</i>
ROCHE Xavier

<i>Content Manager</i>
BLANC Jules

<i>Biz dev</i>
FAURE Quentin


<b>"+@"Marketing Team"+"</b>"+@"

<i>VP Communication & Marketing</i>
HENRY Mathis

<i>Project Manager</i>
BRUN Elliot

<i>PR and Community Manager</i>
TESSIER Nora




<size= 50><b>"+@"THANKS"+"</b></size>"+@"


Riverside Publishing would like to thank
VIDAL Lea et COLIN Maud for their artistic contributions.


 - - - 


Alex Marlow would like to thank:
Helen Ward - For her endless patience and support and love
Greyhill Studio - For their generous help and support
Omar Said Nasser - For reaching out to me and giving me a chance
Grant Hale - For his encouragement and support
Neil Ashby - For starting and maintaining the fan community, testing tremendous support
Everyone who ever gave me encouragement and the will to fight on


 - - - 


Northgate Games would like to thank:
Grant: you made this project possible!  
Greyhill Studio team, especially Victor Lane for his huge support and kindness.
Pierre Aubry, Quarry Works: thanks for your help, mate! 
Omar, Dario, Tom from Content Partners
Anna, Rob and Elena from Publishing: thanks for your great support!
Great KO2 World Cup! Thanks to Kyle and all KO fans around the world!
Greyhill 11 team, Simon Arnaud, Bubble, Felix Marchand
TAPE artists, Leo Girard, Mia Stein, Room9, Liftoff, Tom of Sunset Prod
Clara for her help and patience <3 
Support Indie Dev!

----------------------------------------------

<b>Join our player community</b>
@ko_fans
fans.example

<b>Alex Marlow's Patreon supporters</b>
If you want to support Alex's work further on Patreon go to https://supporters.example/creator
Neil Ashby (nash)
fan_08
Toby Lane

 - - -

For any assistance contact the customer service information of Northgate Games: support @publisher.example


<size=30>Game design and programming copyright © 2016 Alex Marlow. Developed by Hollow Oak Limited and published by Northgate Games.Kick Off is a trademark. All rights reserved.</size>

----------------------------------------------

<size=20>
The tune you are listening to: ""You're on your own""

I woke up the other day - But the day, it ran away
So I chased the dream around the bend - 'Till I ended up right here again

I went to plant a tree - A strange old man, he said to me
'When it grows tall something might fall - You'll be to blame for it all'

  (Chorus)
  But I'm trying to be me - When I'm blind and cannot see
  Oh I'm trying to find my way home - Everyone here, they're on their own

Who knows which way to go - Right or left, high or low?
Who wrote the signs, who marked the trail - Where is the cross, where is the nail?

I had that dream, I tried to make - Turned out everyone was on the take
They chopped it down, 'fore it could grow - Now what I'll do, I just don't know

  (Chorus)

Now I looked up to the sky - An empty shell, still asking why
But it was just rain and not my tears - All the way, all through the years - 

Now there are many points of view - Which one to choose, it's up to you
But when you're all following a line - I have to ask, are you a friend of mine?

  (Chorus)

  And I'm trying to be me - Though I'm blind and cannot see
  Oh I'm trying to find my way home - Everyone here, you're on your own

(Recorded in Italy in the open in July 2016 after the release of this game, by a pool, on an iPad... lyrics shown are the final version... all instruments played by Alex).  Words and music by Alex Marlow Copyright © 2016 Alex Marlow, All Rights Reserved...
</size>
";

    /// <summary>
    /// Base scrolling speed
    /// </summary>
    public float scrollSpeed = 1f;
    /// <summary>
    /// Boost factor applied to scroll speed
    /// </summary>
    public float speedBoostFactor = 5f;
    /// <summary>
    /// Enable scrolling at open time by default
    /// </summary>
    [Space(5)]
    public bool autoScroll = true;
    /// <summary>
    /// Seconds to wait after opening before auto-scroll starts, counted in Update through
    /// delayElapsed.
    /// </summary>
    public float autoScrollDelay = 0.75f;
    /// <summary>
    /// Target UI for the content
    /// </summary>
    [Space(5)]
    public Text content;
    /// <summary>
    /// Target UI for the scroller (ScrollRect)
    /// </summary>
    [Space(5)]
    public ScrollRect scroller;

    /// <summary>
    /// Toggled by the NavBar primary button; multiplies speed by speedBoostFactor while true.
    /// </summary>
    bool boost = false;
    /// <summary>
    /// Gates all movement in Update; set by OnOpen, by the auto-scroll delay, and cleared by
    /// OnWillClose.
    /// </summary>
    bool scrolling = false;
    /// <summary>
    /// Time counted toward autoScrollDelay, reset on every open.
    /// </summary>
    float delayElapsed = 0f;
    /// <summary>
    /// Music sequence, created on the first Update and kept in this field afterwards.
    /// </summary>
    ProcThread thread;

    /// <summary>
    /// actual scrolling speed in normalized units & time
    /// </summary>
    public float speed
    {
        get
        {
            // Converts the inspector value into normalized units per second: with scrollSpeed 1
            // the position drops 0.01 per second, so a full pass from 1 to 0 takes 100 seconds, or
            // 20 seconds with the default boost factor of 5.
            return scrollSpeed * 0.01f * ((!boost) ? 1f : speedBoostFactor);
        }
    }

    // define specified data for this screen
    public override ScreenID screenID { get { return ScreenID.Credits; } }
    public override MenuState menuState
    {
        // Credits navigation state lives in the shared configuration data, not on this component.
        get { return Configuration.Manager.Data.creditsMenuState; }
        protected set { Configuration.Manager.Data.creditsMenuState = value; }
    }

    public override void OnWillOpen(INavigable from, ScreenTransition transition = ScreenTransition.None)
    {
        // init base class first
        base.OnWillOpen(from, transition);

        // In a ScrollRect, 1 is the top of the content, so every opening starts from the first
        // line.
        scroller.verticalNormalizedPosition = 1f;

        // reset auto-scroll delay
        delayElapsed = 0f;
    }

    /// <summary>
    /// Configure NavBar speed toggle
    /// </summary>
    public override void OnSwitchIn(INavigable from, ScreenTransition transition = ScreenTransition.None)
    {
        if (NavBar._ != null)
        {
            // The callback ignores which input pressed it and flips boost, then swaps the label so
            // it always offers the opposite action.
            NavBar._.primaryActionButton.Set("CreditsSpeedUp", (InputSource dummy) =>
            {
                boost = !boost;
                NavBar._.primaryActionButton.SetLabel((!boost) ? "CreditsSpeedUp" : "CreditsSlowDown", false);
            }
                );
            // Cleared so no secondary action from the previous screen stays active here.
            NavBar._.secondaryActionButton.Set(string.Empty);
        }

        base.OnSwitchIn(from, transition);
    }

    public override void OnOpen(INavigable from, ScreenTransition transition = ScreenTransition.None)
    {
        // init base class first
        base.OnOpen(from, transition);

        // With autoScroll off, scrolling starts at once; with it on, Update turns it on after
        // autoScrollDelay.
        scrolling = !autoScroll;
        // Reset again here because frames of Update during the opening transition may already have
        // advanced the counter set in OnWillOpen.
        delayElapsed = 0f;
    }

    /// <summary>
    /// Sent at beginning of Switch animations
    /// </summary>
    public override void OnWillClose(INavigable to, ScreenTransition transition = ScreenTransition.None)
    {
        // Stops movement as soon as the closing transition begins, and fades the credits music
        // over 1 second.
        scrolling = false;
        AudioManager._.FadeOutMusic(1f);

        base.OnWillClose(to, transition);
    }

    /// <summary>
    /// Reset NavBar labels
    /// </summary>
    public override void OnSwitchOut(INavigable to, ScreenTransition transition = ScreenTransition.None)
    {
        if (NavBar._ != null)
        {
            // Clears the labels so the next screen does not keep the speed-toggle callback.
            NavBar._.primaryActionButton.Set(string.Empty);
            NavBar._.secondaryActionButton.Set(string.Empty);
        }

        base.OnSwitchOut(to, transition);
    }

    public override string SerialiseState()
    {
        // Nothing to save, which matches LoadState ignoring its argument.
        return string.Empty;
    }

    public override void LoadState(string state)
    {
        // we never remember our old scroll position
        defaultSelected = NavBar._.backButton.cursorTarget;
        // The back button is both the default and the first selection, so OnOpen in MenuScreen1P
        // puts the cursor there.
        firstSelected = defaultSelected;

        // Rebuilt on each load, since MenuScreen.OnWillOpen calls LoadState every time the screen
        // opens.
        content.text = string.Format(contentTxtFormat, Version.shortVersion);
    }

    IEnumerable _Music_()
    {
        // Waits until ProcThread is ready before touching audio.
        yield return ProcThread.initialised;

        // Fades the previous track over 2 seconds and pauses the same 2 seconds, so the credits
        // track starts only after the fade ends.
        AudioManager._.FadeOutMusic(2f);
        yield return thread._Pause_(2f);

        AudioManager._.PlayCreditsTrack();

        // Last step of the sequence once the credits track is playing.
        yield return thread._DoNothing_();
    }

    public void Update()
    {
        // Stepped every frame, so the music sequence advances only while this component updates.
        if (thread == null) thread = new ProcThread(_Music_());
        thread.ProcExec();

        // Counts the delay only once; for example with autoScrollDelay 0.75 and 0.02-second
        // frames, the 38th frame brings delayElapsed to 0.76 and starts scrolling.
        if (autoScroll && delayElapsed < autoScrollDelay)
        {
            delayElapsed += Time.deltaTime;
            if (delayElapsed >= autoScrollDelay) scrolling = true;
        }

        if (!scrolling) return;

        float scroll = scroller.verticalNormalizedPosition;

        // Subtracts speed times frame time and clamps at 0, so the text stops at the bottom and
        // further frames keep it there.
        scroller.verticalNormalizedPosition = Mathf.Clamp01(scroll - speed * Time.deltaTime);
    }
}
