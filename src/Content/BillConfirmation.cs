/*
 * A WPF dialog that shows one request's jobs and its computed charge, and lets the user confirm
 * the bill. The Request-taking constructor copies header fields from the request, hides the
 * confirm button for statuses "81" and "71", then calls DataInit. DataInit posts the request id to
 * two platform endpoints, reads the member discount from a third, binds the jobs to dg1 and writes
 * the totals into txtTotal. Confirming posts to the billing endpoint and closes with DialogResult
 * true, while close and cancel return false. Failures while loading or confirming are logged
 * rather than shown.
 */
namespace CaldeRia.Content
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Windows;
  using System.Windows.Controls;

  using CaldeRia.ClassLib;
  using CaldeRia.Utility;
  using CaldeRia.Controls;

  using Newtonsoft.Json;
  using Newtonsoft.Json.Linq;

  using Microsoft.Win32;

  /// <summary>
  /// BillConfirmation.xaml 的交互逻辑
  /// </summary>
  public partial class BillConfirmation : Window
  {
    /// <summary>
    /// Sets neither request nor the grid or totals, so the window opens empty.
    /// </summary>
    public BillConfirmation()
    {
      InitializeComponent();
    }

    public BillConfirmation(Request o)
    {
      InitializeComponent();
      this.request = o;
      this.txtNumber.Text = request.sceneNo;
      this.txtName.Text = request.taskName;
      this.txtFileName.Text = request.sfile;
      this.txtProductName.Text = request.productName;

      // Statuses "81" (finished) and "71" (accepted after billing confirmation) hide the confirm
      // button; any other status leaves it visible.
      if (request.currStatus == "81")//已经完成
      {
        btnOk.Visibility = Visibility.Collapsed;
      }
      else if (request.currStatus == "71")//已经受理，计费确认后变为已经受理
      {
        btnOk.Visibility = Visibility.Collapsed;
      }
      DataInit();
      // The owner is set only after DataInit has finished its network calls.
      this.Owner = Application.Current.MainWindow;
    }

    private Request _request;
    public Request request
    {
      get { return _request; }
      set { _request = value; }
    }

    /// <summary>
    /// 界面渲染
    /// </summary>
    private void DataInit()
    {
      string param = "requestSid=" + request.requestSid;
      try
      {
        //任务明细
        string res = RestfulHelper.PostJsonData(CONSTANT.PLATFORMURL + CONSTANT.RA_REQUESTTASK, param);
        //本地对应对象
        JObject jo = JsonConvert.DeserializeObject<JObject>(res);
        // Rows is turned back into text and stripped of surrounding quotes so it can be parsed
        // again as a task list; a missing Rows makes ToString throw, which the catch below logs.
        string info = jo["Rows"].ToString().Trim('"');
        //本地对应对象
        List<Task> listJobFile = JsonConvert.DeserializeObject<List<Task>>(info);
        //本地绑定
        this.dg1.ItemsSource = null;
        dg1.ItemsSource = listJobFile;
        double price = 0;
        string discountString = string.Empty;
        double sumJobCpu = 0;
        //是否作业产品付费 0:按量付费 1:包月包年
        string payType = request.productPayType;
        double uprice = 0;
        //获取计算cpu和会员折扣
        string billingJson = RestfulHelper.PostJoinData(CONSTANT.PLATFORMURL + CONSTANT.getBillingJobCpuAndUserLevelInfo, param, 1, 0);

        JObject billingReply = JsonConvert.DeserializeObject<JObject>(billingJson);
        string jobCpuAndUserLevelRes = billingReply["data"].ToString().Trim();
        datas datasLocal = JsonConvert.DeserializeObject<datas>(jobCpuAndUserLevelRes);//公式取值
        // If parsing fails, the value stays 0.
        double.TryParse(datasLocal.SumJobCpu, out sumJobCpu);
        double.TryParse(request.uprice, out uprice);

        string discountVip = RestfulHelper.GetData(CONSTANT.PLATFORMURL + CONSTANT.RA_FindLevenDiscount);//当前会员的折扣 1.00:10折；0.95:9.5折

        // A request that opts out of member discounts is forced to "100", which the check below
        // treats as no discount.
        if (request.isUsedMemberDiscount == "0")//不适用会员折扣
        {
          discountVip = "100";
        }

        // price is the undiscounted amount: core-hours when payType is "0", otherwise core-hours
        // times unit price, e.g. 12 × 2.5 = 30.
        price = payType == "0" ? sumJobCpu : sumJobCpu * uprice;
        if (discountVip == "100"||discountVip=="1.00")
        {
          discountString = "无";
          if (request.productType == "01")//可视化任务
          {
            sumJobCpu = payType == "0" ? sumJobCpu : sumJobCpu * uprice;
          }
          else if (request.productType == "02")//可视化应用
          {
            sumJobCpu = 0;
          }
          else
          {
            sumJobCpu = payType == "0" ? sumJobCpu : sumJobCpu * uprice;
          }
        }
        else
        {
          // The multiplier is shown times ten with "折" appended, so a multiplier of 0.5 displays
          // as 5折.
          discountString = (System.Convert.ToDouble(discountVip) * 10).ToString() + "折";
          if (request.productType == "02")//可视化应用
          {
            sumJobCpu = 0;
          }
         else if (request.productType == "01")//可视化任务
          {
            // Example with payType "1", 12 core-hours, multiplier 0.95 and unit price 2.5: 12 ×
            // 0.95 × 2.5 = 28.5.
            sumJobCpu = payType == "0" ? sumJobCpu * System.Convert.ToDouble(discountVip)
                                       : sumJobCpu * System.Convert.ToDouble(discountVip) * uprice;
          }
          else
          {
            sumJobCpu = payType == "0" ? sumJobCpu * System.Convert.ToDouble(discountVip)
                                       : sumJobCpu * System.Convert.ToDouble(discountVip) * uprice;
          }
        }
        // Pay-per-use totals are labelled as CPU core-hours; other pay types show the unit price
        // and yuan amounts.
        if (payType == "0")//按量付费
        {
          this.txtTotal.Text = "应收:【" + price.ToString("0.00") +
                               "】   折扣:【" + discountString +
                               "】   实收:【" + sumJobCpu.ToString("0.00") + "】 CPU用量(核时)";
        }
        else//包月包年（根据单价计算）
        {
          this.txtTotal.Text = "单价【" + uprice.ToString("0.00") + "】元/(核时)  应收:【" +
                               price.ToString("0.00") +
                               "】元   折扣:【" + discountString +
                               "】   实收:【" + sumJobCpu.ToString("0.00") + "】元";
        }
      }
      catch (Exception ex)
      {
        // The message always names the task endpoint, even when the billing or discount call was
        // the one that failed.
        LogHelper.WriteLog(ex, "访问接口：" + CONSTANT.PLATFORMURL + CONSTANT.RA_REQUESTTASK + "出错！,参数：" + param);
      }
    }

    //关闭窗口
    private void btnClose_Click(object sender, RoutedEventArgs e)
    {
      this.DialogResult = false;
      this.Close();
    }

    //关闭窗口
    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
      this.DialogResult = false;
      this.Close();
    }

    /// <summary>
    /// 打印
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnPrint_Click(object sender, RoutedEventArgs e)
    {
      // Hides the button panel so it is left out of the printout, then restores it whether or not
      // printing was chosen.
      spbutton.Visibility = Visibility.Collapsed;
      PrintDialog dialog = new PrintDialog();
      if (dialog.ShowDialog() == true)
      {
        dialog.PrintVisual(this.printContent, "渲染账单");
      }
      Activate();
      spbutton.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// 提交点击
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnOk_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        if (CustomMessageBox.Show("确定账单信息?", "请选择", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
        {
          // The endpoint constant is a format string that receives requestSid.
          string param = string.Format(CONSTANT.PLATFORMURL + CONSTANT.RA_BILLINGOERATION, request.requestSid);
          string res = RestfulHelper.PostJsonData(param, "");
          // The button is hidden and the window closed only when the post did not throw.
          btnOk.Visibility = Visibility.Collapsed;
          CustomMessageBox.Show("提示", "确定账单信息成功！");
          DialogResult = true;
          this.Close();
        }

      }
      catch (Exception ex)
      {
        // On failure the window stays open and the user sees no message.
        LogHelper.WriteLog(ex, "访问接口：" + string.Format(CONSTANT.PLATFORMURL + CONSTANT.RA_BILLINGOERATION, request.requestSid) + "出错！");
      }
    }

    /// <summary>
    /// 查看详细
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnDetails_Click(object sender, RoutedEventArgs e)
    {
      // Without a selected row there is no task to show.
      Task task = dg1.SelectedItem as Task;
      if (task == null) return;
      // The detail window receives the selected task together with the whole request.
      BillJobDetailWindow detailWindow = new BillJobDetailWindow();
      detailWindow.Datainit(task, request);
      detailWindow.ShowDialog();
    }

    /// <summary>
    /// 询价返回
    /// </summary>
    private class datas
    {
      /// <summary>
      /// Holds the billing reply's data object. Its values are strings and are converted later with
      /// TryParse.
      /// </summary>
      private string discount;

      public string Discount
      {
        get { return discount; }
        set { discount = value; }
      }
      private string sumJobCpu;

      public string SumJobCpu
      {
        get { return sumJobCpu; }
        set { sumJobCpu = value; }
      }
    }
  }
}
