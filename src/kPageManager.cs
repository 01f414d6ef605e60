/*
 * Runs the built-in help, info, related, settings and export pages and any extra pages set in the
 * inspector, tracking which one is currently shown. Initialize only arms a staged start-up, and
 * Update then initializes one page per call while initialization is in progress, finishing with
 * the external pages before setting the initialized flag. ShowPage switches pages and raises show
 * and hide events through kService.events. OnPageHide is the only place currentPage is cleared, so
 * hiding a page does not by itself forget it as current. Every Update call copies the current
 * page's id into kGlobals.pageId, or an empty string when none is current.
 */
using System;
using UnityEngine;
using LitJson;

/**@brief Manages different pages (help, info, related, settings, export).
 */
[AddComponentMenu("Teltatix Assets NG/Service/GUI/PageManager")]
[Serializable]
public class kPageManager : kAsset
{
  /**@brief An array of other kPages. These are useful for creating customer
   * pages with input or other data.
   */
  public kPage[] externalPages = new kPage[0];

  private kPage currentPage;
  
  private PageManagerInitializeStage initializeStage;
  
  public override void Initialize()
  {
    base.Initialize();

    // The stage is reset only on the first initialization, so a repeated call does not restart the
    // page sequence.
    if (!initialized)
    {
      initializeStage = PageManagerInitializeStage.HelpPage;
    }
  }

  public virtual void Update()
  {
    // Each call initializes at most one page, spreading the work over frames. The five built-in
    // pages take five calls, WaitForOnGUI takes one more, and the external pages are initialized
    // on the seventh.
    if (InitializingInProgress())
    {
      if (initializeStage == PageManagerInitializeStage.HelpPage)
      {
        k.helpPage.Initialize();
        initializeStage = PageManagerInitializeStage.InfoPage;
      }
      else if (initializeStage == PageManagerInitializeStage.InfoPage)
      {
        k.infoPage.Initialize();
        initializeStage = PageManagerInitializeStage.RelatedPage;
      }
      else if (initializeStage == PageManagerInitializeStage.RelatedPage)
      {
        k.relatedPage.Initialize();
        initializeStage = PageManagerInitializeStage.SettingsPage;
      }
      else if (initializeStage == PageManagerInitializeStage.SettingsPage)
      {
        k.settingsPage.Initialize();
        initializeStage = PageManagerInitializeStage.ExportPage;
      }
      else if (initializeStage == PageManagerInitializeStage.ExportPage)
      {
        k.exportPage.Initialize();
        initializeStage = PageManagerInitializeStage.WaitForOnGUI;
      }
      else if (initializeStage == PageManagerInitializeStage.WaitForOnGUI)
      {
        initializeStage = PageManagerInitializeStage.End;
      }
      else if (initializeStage == PageManagerInitializeStage.End)
      {
        // The End stage does not advance the stage itself, so the initialized flag is what ends
        // this sequence.
        InitializeExternalPages();

        initialized = true;
      }
    }
    
    if (currentPage != null)
    {
      kGlobals.pageId = currentPage.GetId();
    }
    else
    {
      kGlobals.pageId = "";
    }
  }
  
  public virtual void InitializeExternalPages()
  {
    int i = 0;
    for (i = 0; i < externalPages.Length; i++)
    {
      // Empty inspector slots are skipped.
      if (externalPages[i])
      {
        externalPages[i].Initialize();  
      }
    }
  }
  
  public virtual kPage GetCurrentPage()
  {
    return currentPage;
  }
  
  public virtual void ShowPage(kPage page)
  {
    if (page)
    {
      // Switching from a different current page uses the immediate hide and show, and the old
      // page's hide event is raised after the new page is already visible.
      if (currentPage && page != currentPage)
      {
        currentPage.HideImmediate();
        
        page.ShowImmediate();
        
        kService.events.DoPageHide(currentPage);
      }
      else
      {
				// Used when nothing is current or the same page is shown again. Under OnGUI the
				// page animates in through a coroutine; otherwise the page is selected through
				// k.control by its id.
				if (k.service.UsingOnGUI())
				{
	        StartCoroutine(page.Show());
				}
				else
				{
					k.control.SetPage(page.GetId(), true, SenderType.Value);
				}
      }
      
      // The show event and the new current page apply on both paths.
      kService.events.DoPageShow(page);

      currentPage = page;
    }
  }
  
  public virtual void ShowPage(PageType pageType)
  {
    kPage page = GetPage(pageType);
    
    if (page)
    {
      ShowPage(page);
    }
  }

  public virtual void ShowPage(string pageId)
  {
    kPage page = GetPage(pageId);
    
    if (page)
    {
      ShowPage(page);
    }
  }
  
  public virtual kPage GetPage(PageType pageType)
  {
    kPage page = null;

    // PageType.Unknown and any other value not listed here return null.
    switch (pageType)
    {
      case PageType.Help: 
        page = k.helpPage;
        break;
      case PageType.Info: 
        page = k.infoPage;
        break;
      case PageType.Related: 
        page = k.relatedPage;
        break;
      case PageType.Settings: 
        page = k.settingsPage;
        break;
      case PageType.Export: 
        page = k.exportPage;
        break;
    }
    
    return page;
  }

  public virtual kPage GetPage(string id)
  {
    int i = 0;
    kPage page = null;
    // A built-in id is resolved first, and then every external page is checked. An external page
    // with the same id as a built-in page replaces it, and the last matching external page wins.
    // Unassigned slots in the array are skipped.
    PageType pageType = k.pageManager.PageIdToEnum(id);
    
    if (pageType != PageType.Unknown)
    {
      page = GetPage(pageType);
    }

    for (i = 0; i < externalPages.Length; i++)
    {
      if (externalPages[i] && externalPages[i].GetId() == id)
      {
        page = externalPages[i];
      }
    }

    return page;
  }
  
  public virtual bool PageExists(string id)
  {
    return (GetPage(id) != null);
  }
  
  public virtual PageType PageIdToEnum(string id)
  {
    PageType pageType = PageType.Unknown;
    
    // Matching is exact and case-sensitive, so "Help" or " help" stays Unknown.
    if (id == "help")
    {
      pageType = PageType.Help;
    }

    if (id == "info")
    {
      pageType = PageType.Info;
    }

    if (id == "related")
    {
      pageType = PageType.Related;
    }
    
    if (id == "settings")
    {
      pageType = PageType.Settings;
    }
    
    if (id == "export")
    {
      pageType = PageType.Export;
    }
    
    return pageType;
  }
  
  public virtual void HidePage()
  {
    if (currentPage)
    {
      // Hide is asked for, but currentPage keeps its value until OnPageHide receives this page.
      currentPage.Hide();
      
      kService.events.DoPageHide(currentPage);
    }
  }
  
  public virtual void HidePage(kPage page)
  {
    // Does nothing unless the given page is the current one, so a null page only matches when
    // nothing is current.
    if (currentPage == page)
    {
      currentPage.Hide();
      
      kService.events.DoPageHide(currentPage);
    }
  }
  
  public virtual void HidePageImmediate()
  {
    if (currentPage)
    {
      // No hide event is raised here, unlike HidePage.
      currentPage.HideImmediate();
    }
  }
  
  public virtual void HideAllPage()
  {
    if (currentPage)
    {
      currentPage.Hide();
      
      kService.events.DoPageHide(currentPage);
    }
  }
  
  public virtual bool IsMouseOverAnyPage()
  {
    // Only the current page is tested, so a page shown without becoming current is never counted.
    return ((currentPage != null) && currentPage.IsMouseOverPage());
  }

  public virtual bool IsTouchOverAnyPage()
  {
    return ((currentPage != null) && currentPage.IsTouchOverPage());
  }
  
  public virtual void OnPageHide(object[] _params)
  {
    // The first parameter is expected to be the page that was hidden; the current page is
    // forgotten only when it matches.
    if ((_params[0] as kPage) == currentPage)
    {
      currentPage = null;
    }
  }
}
