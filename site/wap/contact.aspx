<%@ Page Language="C#" Inherits="wap_contact" %>
