/*
 * Turns an IPay88PaymentTypeEnum value into its member name through a lazily created shared
 * instance.
 */
using System;
namespace ServiceStack_SelfHost.ServiceModel.Enum
{
	public class IPay88PaymentTypeHelper
	{
		private static IPay88PaymentTypeHelper _instance;

		public static IPay88PaymentTypeHelper GetInstance()
		{
			if (_instance == null)
			{
				_instance = new IPay88PaymentTypeHelper();
			}

			return _instance;
		}

		public string GetPaymentTypeNameByEnum(IPay88PaymentTypeEnum paymentEnum)
		{
			string name = string.Empty;

			try
			{
				name = System.Enum.GetName(paymentEnum.GetType(), paymentEnum);
			}
			catch (Exception)
			{
			}

			// A value that matches no named member makes Enum.GetName return null, so the caller
			// gets an empty string instead.
			return (string.IsNullOrEmpty(name)) ? string.Empty : name;
		}
	}
}
