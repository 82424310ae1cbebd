<%@ Page Language="C#" Inherits="wap_products" %>
