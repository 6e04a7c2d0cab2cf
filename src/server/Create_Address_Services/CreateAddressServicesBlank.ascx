<%@ Control Language="C#" Inherits="Welririx.Billing.CreateAddressServicesBlank" %>
