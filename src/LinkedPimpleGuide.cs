/*
 * A non-zoomable guide pimple whose selection asks the camera view controller to switch to a
 * stored head view. SetCorrectView must be called first, because it supplies both the view and the
 * controller. The pop and engage handlers do nothing.
 */
using UnityEngine;

public class LinkedPimpleGuide : APimpleBase
{
  protected HeadView m_correctView;
  protected MPPCameraViewController m_viewController;

  #region Hurtability Interface
  public override void OnPimplePopFail()
  {
  }

  public override void OnPimplePopSuccess()
  {
  }
  #endregion

  #region Engageable Interface
  public override void OnPimpleEngaged()
  {
  }

  public override void OnPimpleDisengaged()
  {
  }
  #endregion
  public void SetCorrectView(HeadView p_correctView, MPPCameraViewController p_viewController)
  {
    // inverse head view if necessary
    if (p_correctView == HeadView.SideL)
    {
      p_correctView = HeadView.SideR;
    }
    else if (p_correctView == HeadView.SideR)
    {
      p_correctView = HeadView.SideL;
    }
    m_correctView = p_correctView;
    m_viewController = p_viewController;
  }

  public override bool IsZoomable()
  {
    return false;
  }

  public override void OnPimpleSelected()
  {
    m_viewController.OnLinkedPimpleSelected(m_correctView);
  }

}
